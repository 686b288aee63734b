/*
 * Provides two update view models: a stub that never reports an update and only shows the assembly
 * version, and a working one that reads everything from an update service. The working one builds
 * its update dialog once, passing itself in. It shows the dialog when asked while an update is
 * available, or after a manual check finds one. The service's version event re-raises every
 * version-related property so bindings refresh. The update-now command opens the service's update
 * address and then asks the dialog to close through RequestClose.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using Client.GUI.Base.Communication;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Prism;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Expression.Interactivity.Core;
using Unity;
using TradeEA.Client.Properties;
using TradeEA.Client.Views;
using Translations = Client.GUI.Base.Properties.Translations;

namespace TradeEA.Client.ViewModels
{
    public class UpdateViewModelDummy : BindableBase, IUpdateViewModel
    {
        /// <summary>
        /// Read once from the executing assembly's version.
        /// </summary>
        private static readonly string VersionStatic = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public UpdateViewModelDummy()
        {
            OnPropertyChanged("Version");
        }

        public ICommand UpdateClick
        {
            get { return null; }
        }

        public bool UpdateAvailable
        {
            get { return false; }
        }

        public bool UpdateRequested { get { return false; } }

        public string Version
        {
            get { return VersionStatic; }
        }

        /// <summary>
        /// Does nothing, as this stub never has an update.
        /// </summary>
        public void ShowUpdateDialogAsync(IMainWindowViewModel viewModel) { }
    }

    public class UpdateViewModel : BusyBindableBase, IUpdateViewModel
    {
        private static readonly string VersionStatic = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        private readonly IUpdateService _updateService;

        private readonly IDialogCoordinator _dialogCoordinator;

        private readonly IUnityContainer _container;

        private BaseMetroDialog _updateDialog;

        public ICommand UpdateNowCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand UpdateClick { get; private set; }

        public event EventHandler RequestClose;

        /// <summary>
        /// Explicit implementation, so it is reachable only through IUpdateViewModel.
        /// </summary>
        bool IUpdateViewModel.UpdateRequested { get { return _updateService.UpdateRequested; } }

        public string UpdateVersion
        {
            get { return _updateService.UpdateVersion.ToString(); }
        }

        public string CurrentVersion
        {
            get { return _updateService.CurrentVersion.ToString(); }
        }

        public string UpdateDescription
        {
            get { return _updateService.UpdateDescription; }
        }

        public bool UpdateAvailable
        {
            get { return _updateService.UpdateAvailable; }
        }

        public void ShowUpdateDialogAsync(IMainWindowViewModel viewModel)
        {
            // Relies on the service's current flag; no check is made here.
            if(UpdateAvailable)
                _dialogCoordinator.ShowMetroDialogAsync(viewModel, _updateDialog);
        }

        public string Version
        {
            get
            {
                // While an update is available, the bound text shows the translated update prompt
                // instead of the version number.
                return !_updateService.UpdateAvailable ? VersionStatic : Translations.UpdateNow;
            }
        }

        public UpdateViewModel(IUpdateService updateService, IDialogCoordinator dialogCoordinator, IUnityContainer container)
        {
            _updateService = updateService;
            _dialogCoordinator = dialogCoordinator;
            _container = container;

            UpdateNowCommand = new ActionCommand(OnUpdateNowClick);
            CancelCommand = new ActionCommand(OnCancelClick);
            UpdateClick = new ActionCommand(OnUpdateClick);

            // Built once and reused for every show.
            _updateDialog = new UpdateDialog(this);

            _updateService.VersionUpdated += _updateService_VersionUpdated;
            OnPropertyChanged("Version");
        }

        private void OnUpdateClick()
        {
            var mainWindow = _container.Resolve<IMainWindowViewModel>();
            try
            {
                // A manual check picks the update dialog or a no-updates message. An
                // UpdateNotAvailableException is shown as a message with its text, while other
                // exceptions propagate.
                if (_updateService.CheckForUpdate())
                {
                    _dialogCoordinator.ShowMetroDialogAsync(mainWindow, _updateDialog);
                }
                else
                {
                    _dialogCoordinator.ShowDefaultMessageAsync(mainWindow, Translations.Update, Translations.NoUpdatesRequired);
                }
            }
            catch (UpdateNotAvailableException e)
            {
                _dialogCoordinator.ShowDefaultMessageAsync(mainWindow, Translations.Update, e.Message);
            }
        }

        /// <summary>
        /// The version argument is not read; all four version-related properties are re-raised.
        /// </summary>
        private void _updateService_VersionUpdated(Version obj)
        {
            OnPropertyChanged("UpdateVersion");
            OnPropertyChanged("CurrentVersion");
            OnPropertyChanged("UpdateDescription");
            OnPropertyChanged("Version");
        }

        private void OnCancelClick()
        {
            OnRequestClose();
        }

        private void OnUpdateLaterClick()
        {
            _updateService.UpdateRequested = true;
            OnRequestClose();
        }

        private void OnUpdateNowClick()
        {
            // UpdateURL must be an absolute URI, or the Uri constructor throws before anything
            // opens. Process.Start then opens it with the system's default handler.
            Process.Start(new ProcessStartInfo(new Uri(_updateService.UpdateURL).AbsoluteUri));

            // Closing goes through the same path as Cancel.
            OnCancelClick();
        }

        protected void OnRequestClose()
        {
            // Copying the handler first keeps a concurrent unsubscribe from causing a null call
            // between the check and the invocation.
            var handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
