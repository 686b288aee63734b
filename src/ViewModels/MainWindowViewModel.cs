/*
 * Backs the main window. Its title and icon come from the account's server name, and its
 * always-on-top state is derived from the TopmostType setting together with the foreground
 * tracker. It also exposes commands for the settings dialog, window loading and window closing.
 * The child view models are filled in by Unity property injection after the constructor runs, so
 * the constructor does not touch them; OnWindowLoading and the closing check read UpdateViewModel
 * only later. Settings updates and foreground changes both end in GetTopmostValue, which
 * recomputes IsTopmost.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using Client.GUI.Base.Data;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Hooking;
using Client.GUI.Base.Models;
using Client.GUI.Base.Prism;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Expression.Interactivity.Core;
using Microsoft.Practices.Prism.Commands;
using Unity;
using TradeEA.Client.Views;
using TradePlugin.Proxy.Data;
using Localization = Client.GUI.Base.Properties.Translations;
using ServerNames = TradeEA.Client.Properties.ServerNames;

namespace TradeEA.Client.ViewModels
{
    /// <summary>
    /// MainWindowViewModel for different clients
    /// </summary>
    internal class MainWindowViewModel : BusyBindableBase, IMainWindowViewModel
    {
        private readonly ForegroundTracker _foregroundTracker;
        private readonly IDialogCoordinator _dialogCoordinator;
        // Main server
        private readonly string _serverName;

        private TopmostType _topmostType;
        private bool _isTopmost;

        /// <summary>
        /// Explicit interface implementation that forwards to the base class busy flag.
        /// </summary>
        bool IMainWindowViewModel.IsBusy
        {
            get
            {
                return base.IsBusy;
            }
            set
            {
                base.IsBusy = value;
            }

        }

        #region Dependencies

        [Dependency]
        public SettingsControl SettingsControl { get; set; }

        [Dependency]
        public IUpdateViewModel UpdateViewModel { get; set; }

        [Dependency]
        public NewOrderViewModel NewOrderViewModel { get; set; }

        [Dependency]
        public AutoTradeViewModelBase AutoTradeViewModel { get; set; }

        [Dependency]
        public OrdersViewModel OrdersViewModel { get; set; }

        [Dependency]
        public MidlineTradingViewModel MidlineTradingViewModel { get; set; }

        #endregion

        #region UI Properties

        public string UpdateNow
        {
            get { return Localization.UpdateNow; }
        }

        public string Title
        {
            get
            {
                // GetString returns null when no localized name exists, so the raw server name is
                // shown instead.
                return ServerNames.ResourceManager.GetString(_serverName) ?? _serverName;
            }
        }

        public Icon Icon
        {
            get { return IconFactory.GetIcon(_serverName); }
        }

        public TopmostType TopmostType
        {
            get { return _topmostType; }
            set
            {
                // IsTopmost is recomputed only when SetProperty reports a changed value.
                if (SetProperty(ref _topmostType, value))
                {
                    IsTopmost = GetTopmostValue();
                }
            }
        }

        /// <summary>
        /// Send to MainWindow the value to set always on top or not
        /// </summary>
        public bool IsTopmost
        {
            get { return _isTopmost; }
            set { SetProperty(ref _isTopmost, value); }
        }


        #endregion


        #region UI Commands

        public ICommand SettingsClick { get; private set; }

        public ICommand WindowLoading { get; private set; }

        public ICommand WindowClosing { get; private set; }

        #endregion
        
        public MainWindowViewModel(ForegroundTracker tracker, ISettingsModel settingsModel, AccountInfo accountInfo, IDialogCoordinator dialogCoordinator)
        {
            _foregroundTracker = tracker;
            // Stored and subscribed before TopmostType is set below, because the TopmostType
            // setter reads the tracker when the mode is AfterHover.
            _foregroundTracker.IsForegroundChanged += ForegroundTrackerOnIsForegroundChanged;
            settingsModel.Updated += SettingsModelOnUpdated;
            TopmostType = settingsModel.Settings.TopmostType;
            SettingsClick = new ActionCommand(OnSettingsClick);
            _dialogCoordinator = dialogCoordinator;

            // Keeps the text before the first hyphen, so a server named "Alpha-Live" yields
            // "Alpha"; this name keys both the title resource and the icon.
            _serverName = (accountInfo.Server ?? "").Split('-').First();

            WindowLoading = new ActionCommand(OnWindowLoading);
            // Reading ClosingCommand here creates the lazily built command.
            WindowClosing = ClosingCommand;
        }

        private void OnWindowLoading()
        {
            if (UpdateViewModel.UpdateAvailable)
            {
                UpdateViewModel.ShowUpdateDialogAsync(this);
            }
        }

        private void SettingsModelOnUpdated(Settings settings)
        {
            TopmostType = settings.TopmostType;
        }

        private void ForegroundTrackerOnIsForegroundChanged(bool b)
        {
            IsTopmost = GetTopmostValue();
        }

        private bool GetTopmostValue()
        {
            switch (TopmostType)
            {
                case TopmostType.No:
                    return false;
                case TopmostType.AfterHover:
                    // In this mode the window stays on top only while the tracker reports it in
                    // the foreground; unlisted values fall through to false.
                    return _foregroundTracker.IsForeground;
                case TopmostType.Always:
                    return true;
                default:
                    return false;
            }
        }

        private void OnSettingsClick()
        {
            _dialogCoordinator.ShowMetroDialogAsync(this, SettingsControl);
        }

        #region Closing

        private DelegateCommand _closingCommand;

        public ICommand ClosingCommand
        {
            // The execute action does nothing; the command exists to carry the can-execute check.
            get { return _closingCommand ?? (_closingCommand = new DelegateCommand(() => { }, CanExecuteMethod)); }
        }

        private bool CanExecuteMethod()
        {
            // Returns false once an update has been requested, so the command cannot execute from
            // then on.
            return !UpdateViewModel.UpdateRequested;
        }
        #endregion
    }
}
