/*
 * Drives the dialogs around a trade request: an optional confirmation, an in-progress dialog, and
 * a result or error message once the request's callback arrives. ShowProgress stores the open
 * progress dialog together with its request Guid in one shared field. A Callback with a matching
 * Guid, or a background loop that sees the user cancel, takes that pair out with a
 * compare-exchange and closes the dialog, so only one of them closes it. With one-click trading
 * enabled, confirmation succeeds at once and no progress dialog appears. Dispose stops the
 * background loop and waits for it to end.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Client.Core.Prism;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Models;
using Client.GUI.Base.Prism;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Events;
using Unity;
using Microsoft.Practices.Unity.Utility;
using NLog;
using Shared.Public;
using TradeEA.Client.Properties;
using TradeEA.Client.Views;
using TradePlugin.Proxy.Data;
using Translations = Client.GUI.Base.Properties.Translations;

namespace TradeEA.Client.ViewModels
{
    internal class ProgressViewModel : IProgressViewModel, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetLogger("ProgressViewModel");

        private readonly ISettingsModel _settingsModel;

        private readonly IDialogCoordinator _dialogCoordinator;

        private readonly IUnityContainer _container;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Holds the open progress dialog and the Guid of its request, or null when none is
        /// tracked. It is set by the ShowProgress continuation and cleared by a Callback or by the
        /// cancel loop.
        /// </summary>
        private Pair<Guid, ProgressDialogController> _dialogController;

        private MetroWindow _mainWindow;

        private MetroWindow MainWindow
        {
            // The window is looked up lazily and cached. The application's main window must
            // already be a MetroWindow on first use, or the cast throws.
            get { return _mainWindow ?? (_mainWindow = (MetroWindow) Application.Current.MainWindow); }
        }


        /// <summary>
        /// Used for confirmation, success and error messages: no show or hide animation, with OK
        /// and Cancel buttons.
        /// </summary>
        private static readonly MetroDialogSettings ConfirmDialogSettings = new MetroDialogSettings
        {
            AnimateHide = false,
            AnimateShow = false,
            AffirmativeButtonText = Translations.Ok,
            NegativeButtonText = Translations.Cancel
        };

        /// <summary>
        /// The progress dialog is cancelable, and its cancel button is labelled OK.
        /// </summary>
        private static readonly MetroDialogSettings ProgressDialogSettings = new MetroDialogSettings
        {
            AnimateHide = false,
            AnimateShow = false,
            NegativeButtonText = Translations.Ok
        };

        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        private readonly Task _isCancelledChecker;

        public ProgressViewModel(ISettingsModel settingsModel, IDialogCoordinator dialogCoordinator,
            IUnityContainer container, IEventAggregator eventAggregator)
        {
            _settingsModel = settingsModel;
            _dialogCoordinator = dialogCoordinator;
            _container = container;
            _eventAggregator = eventAggregator;
            // The cancel loop runs on its own long-running thread from construction until Dispose
            // cancels the token.
            _isCancelledChecker = Task.Factory.StartNew(CheckCancelled, TaskCreationOptions.LongRunning);
        }

        public void Callback(BoRequest request, BoRequestCallback callback)
        {
            // A null request yields a null first line in the messages below rather than an
            // exception.
            var localizedString = request == null ? null : request.ToStringLocalized();

            //Закрыть диалог "В работе", если он открыт
            var controller = _dialogController;
            // Only the callback for the request whose dialog is open closes it, and only if the
            // field still holds that pair. The success message sits in this branch too, so with no
            // matching dialog, as in one-click mode, a successful trade is not announced.
            if (controller != null && controller.First == callback.Guid
                && Interlocked.CompareExchange(ref _dialogController, null, controller) == controller)
            {
                // Cleared before closing, in one step, so the cancel poller does not close the
                // same dialog again.
                controller.Second.CloseAsync()
                    .Wait(); //Метод CloseAsync() запускает анимацию закрытия окна, и возвращает s управление, не дожидаясь события Closed/ClosedAsync :(
                if (!callback.IsError)
                {
                    GuiExtensions.ShowMessageAsync(
                        Translations.TradeOpened,
                        string.Format("{0} (#{1})", localizedString, callback.Ticket),
                        ConfirmDialogSettings);
                }
            }

            // Errors are reported whether or not a dialog was closed above.
            if (callback.IsError)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(localizedString);
                stringBuilder.AppendLine(callback.Error.ToStringLocalized());

                // Only TradeNotAllowed adds explanatory lines; other codes show the request text
                // and the localized error alone.
                switch (callback.Error)
                {
                    case RetCodes.TradeNotAllowed:
                        stringBuilder.AppendLine(TranslationsRetCodes.TradeNotAllowedDescription1);
                        stringBuilder.AppendLine(TranslationsRetCodes.TradeNotAllowedDescription2);
                        break;
                }

                // In this overload a requote replaces the error message with a dialog that can
                // resend the request. The FxRequest overload shows both.
                if (callback.Error == RetCodes.Requote)
                {
                    GenerateRequoteDialog(request);
                }
                else
                {
                    GuiExtensions.ShowMessageAsync(
                        Translations.UnableOpen,
                        stringBuilder.ToString(),
                        ConfirmDialogSettings);
                }

                if (callback.Error == RetCodes.NoConnection)
                {
                    // A lost connection also publishes ConnectionStartEvent with a null payload,
                    // after the error message has been started.
                    _eventAggregator.GetEvent<ConnectionStartEvent>().Publish(null);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the BoRequest overload, except that a requote shows the generic
        /// error message and then the requote dialog as well.
        /// </summary>
        public void Callback(FxRequest request, BoRequestCallback callback)
        {
            var localizedString = request == null ? null : request.ToStringLocalized();

            //Закрыть диалог "В работе", если он открыт
            var controller = _dialogController;
            if (controller != null && controller.First == callback.Guid
                && Interlocked.CompareExchange(ref _dialogController, null, controller) == controller)
            {
                controller.Second.CloseAsync()
                    .Wait(); //Метод CloseAsync() запускает анимацию закрытия окна, и возвращает s управление, не дожидаясь события Closed/ClosedAsync :(
                if (!callback.IsError)
                {
                    GuiExtensions.ShowMessageAsync(
                        Translations.TradeOpened,
                        string.Format("{0} (#{1})", localizedString, callback.Ticket),
                        ConfirmDialogSettings);
                }
            }

            if (callback.IsError)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(localizedString);
                stringBuilder.AppendLine(callback.Error.ToStringLocalized());

                switch (callback.Error)
                {
                    case RetCodes.TradeNotAllowed:
                        stringBuilder.AppendLine(TranslationsRetCodes.TradeNotAllowedDescription1);
                        stringBuilder.AppendLine(TranslationsRetCodes.TradeNotAllowedDescription2);
                        break;
                }

                GuiExtensions.ShowMessageAsync(
                    Translations.UnableOpen,
                    stringBuilder.ToString(),
                    ConfirmDialogSettings);

                if (callback.Error == RetCodes.Requote)
                {
                    GenerateRequoteDialog(request);
                }

                if (callback.Error == RetCodes.NoConnection)
                {
                    _eventAggregator.GetEvent<ConnectionStartEvent>().Publish(null);
                }
            }
        }

        private void GenerateRequoteDialog(FxRequest request)
        {
            // Dispatcher.Invoke blocks the calling thread until, at ContextIdle priority, the
            // dialog has been resolved and filled in and its display started. The show itself is
            // not awaited.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var requoteDialog = _container.Resolve<RequoteDialog>();
                // The resolved view's DataContext must be a RequoteDialogViewModel, or this cast
                // throws.
                var requoteDialogViewModel = (RequoteDialogViewModel) requoteDialog.DataContext;

                requoteDialogViewModel.Message = string.Format("{0},Amount: {1},Symbol: {2},Price: {3}",
                    request.Action,
                    request.Amount,
                    request.Symbol,
                    request.Price);

                // Trade again publishes a request created anew from the same action, amount,
                // symbol, price, stop loss and take profit, on the event that carries FxRequest.
                requoteDialogViewModel.TradeAction = () =>
                {
                    var eventAggregator = _container.Resolve<IEventAggregator>();

                    eventAggregator.GetEvent<CompositePresentationEvent<FxRequest>>().Publish(
                        FxRequest.Create(request.Action, request.Amount, request.Symbol, request.Price, request.StopLoss, request.TakeProfit));
                };

                // The main window view model is the context the dialog coordinator uses to find
                // the window.
                var mainWindow = _container.Resolve<MainWindowViewModel>();
                _dialogCoordinator.ShowMetroDialogAsync(mainWindow, requoteDialog);
            }), DispatcherPriority.ContextIdle);
        }

        private void GenerateRequoteDialog(BoRequest request)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var requoteDialog = _container.Resolve<RequoteDialog>();
                var requoteDialogViewModel = (RequoteDialogViewModel) requoteDialog.DataContext;

                // Interval is read as seconds for display; Slippage and Payout are printed as
                // stored.
                requoteDialogViewModel.Message = string.Format("{0},Amount: {1},Symbol: {2},Interval: {3},Slippage: {4},Payout: {5}.",
                    request.Action,
                    request.Amount,
                    request.Symbol,
                    TimeSpan.FromSeconds(request.Interval).ToStringExt(),
                    request.Slippage,
                    request.Payout);

                // The resend keeps every field of the failed request, IsAutomatic included.
                requoteDialogViewModel.TradeAction = () =>
                {
                    var eventAggregator = _container.Resolve<IEventAggregator>();

                    eventAggregator.GetEvent<CompositePresentationEvent<BoRequest>>().Publish(
                        BoRequest.Create(request.Action, request.Amount, request.Symbol, request.Interval, request.Payout, request.Slippage, request.IsAutomatic));
                };

                var mainWindow = _container.Resolve<MainWindowViewModel>();
                _dialogCoordinator.ShowMetroDialogAsync(mainWindow, requoteDialog);
            }), DispatcherPriority.ContextIdle);
        }

        public Task<bool> Confirm(string requestLocalizedString)
        {
            // In one-click mode this returns an already-true task with no dialog. Otherwise the
            // task completes true only when the user picks OK, and false on Cancel.
            return _settingsModel.Settings.OneClickEnabled
                ? Task.Factory.StartNew(() => true)
                : DialogManager.ShowMessageAsync(MainWindow,
                    Translations.ConfirmTrade, requestLocalizedString, MessageDialogStyle.AffirmativeAndNegative, ConfirmDialogSettings)
                    .ContinueWith(t => t.Result == MessageDialogResult.Affirmative);
        }

        public void ShowProgress(Guid requestGuid, string requestLocalizedString)
        {
            // No progress dialog is shown in one-click mode, so callbacks then find nothing to
            // close.
            if (_settingsModel.Settings.OneClickEnabled)
                return;

            // The show is posted to the UI thread without waiting. The pair is stored only when
            // the dialog task completes, replacing any pair still held, so a callback that arrives
            // before then finds nothing to close.
            Action action = () => DialogManager.ShowProgressAsync(MainWindow,
                Translations.InProgress,
                requestLocalizedString,
                true,
                ProgressDialogSettings)
                .ContinueWith(t => _dialogController = Pair.Make(requestGuid, t.Result));

            MainWindow.Dispatcher.BeginInvoke(action);
        }

        private void CheckCancelled()
        {
            var token = _cancellationTokenSource.Token;
            try
            {
                while (true)
                {
                    // Each pass sleeps briefly, then throws OperationCanceledException once
                    // Dispose has cancelled the token, which ends the loop.
                    Thread.Sleep(1);
                    token.ThrowIfCancellationRequested();
                    var controller = _dialogController;
                    if (controller == null)
                        continue;

                    var dialogController = controller.Second;

                    // IsCanceled turns true after the user presses the dialog's cancel button.
                    if (dialogController.IsCanceled
                        && Interlocked.CompareExchange(ref _dialogController, null, controller) == controller)
                    {
                        // Cleared first, in one step, so the close is queued only once and a
                        // callback does not close it again.
                        Action hideAction = () => { dialogController.CloseAsync(); };
                        // Closing has to run on the UI thread, so it is posted there and not
                        // awaited.
                        MainWindow.Dispatcher.BeginInvoke(hideAction);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Any other exception ends the loop for good. It is only logged, and the dialog is
                // no longer watched for cancel.
                Logger.Warn("Exception occured", e);
            }
        }

        public void Dispose()
        {
            try
            {
                // Cancelling stops the loop at its next check; Wait then blocks until the thread
                // has returned.
                _cancellationTokenSource.Cancel();
                _isCancelledChecker.Wait();
            }
            catch (Exception e)
            {
                Logger.Warn("Exception occured", e);
            }
        }
    }
}
