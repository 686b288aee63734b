/*
 * Turns a chosen forex symbol and an amount of money into a lot-based order. Quotes for the
 * selected symbol arrive through the forex model and set CurrentQuote, whose margin requirement
 * per lot drives the lot count and, in ResetAmountLimits, the allowed amount range. The Bid and
 * Ask commands run SendForexRequest, which validates the amount, converts the stop-loss and
 * take-profit fractions into price distances and hands an FxRequest to DoRequest, where
 * aggregator-published requests also enter. DoRequest asks the progress view model for
 * confirmation, OnSubmitConfirmed sends through the new-order model, and its callback reports the
 * result and clears IsProcessing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Client.GUI.Base.Data;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Hooking;
using Client.GUI.Base.Models;
using Client.GUI.Base.Prism;
using Client.GUI.Base.Storages;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using NLog;
using Shared.Public;
using TradePlugin.Proxy.Data;
using Localization = Client.GUI.Base.Properties.Translations;

namespace TradeEA.Client.ViewModels
{
    public class MidlineTradingViewModel : BindableBase
    {
        /// <summary>
        /// Used by both message dialogs shown here; show and hide animations are turned off.
        /// </summary>
        private static readonly MetroDialogSettings ConfirmDialogSettings = new MetroDialogSettings()
        {
            AnimateHide = false,
            AnimateShow = false,
            AffirmativeButtonText = Localization.Ok,
            NegativeButtonText = Localization.Cancel
        };

        private readonly ForexTradeModel _forexModel;
        private readonly NewOrderModel _newOrderModel;
        private readonly ISymbolSpy _symbolSpy;
        private readonly IFxConfigurationStorage _fxConfigurationStorage;
        private readonly IProgressViewModel _progressViewModel;

        #region UI Commands

        public ICommand BidCommand { get; private set; }

        public ICommand AskCommand { get; private set; }

        #endregion

        protected readonly Logger Logger;

        private AmountInfo _selectedSymbol;

        public AmountInfo SelectedSymbol
        {
            get { return _selectedSymbol; }
            set
            {
                // The old symbol's quote is cleared before the switch, so no order is built from
                // it; trading waits for a quote of the new symbol.
                CurrentQuote = new BoQuote();
                SetProperty(ref _selectedSymbol, value);
                ResetAmountLimits();
            }
        }

        public IEnumerable<AmountInfo> Symbols
        {
            get { return _symbols; }
            private set { SetProperty(ref _symbols, value); }
        }

        private IEnumerable<AmountInfo> _symbols;

        private BoQuote _currentQuote;

        public BoQuote CurrentQuote
        {
            get { return _currentQuote; }
            set
            {
                CurrentAskPrice = value.Ask;
                CurrentBidPrice = value.Bid;
                SetProperty(ref _currentQuote, value);
                // Reads the quote just stored, so a quote with zero margin per lot disables
                // trading. UpdateFxConfiguration also writes this flag from the symbol list, and
                // the later write wins.
                IsTradeAvailable = CurrentQuote.MarginRequired != decimal.Zero;
            }
        }

        private decimal _currentAskPrice;

        public decimal CurrentAskPrice
        {
            get { return _currentAskPrice; }
            set { SetProperty(ref _currentAskPrice, value); }
        }

        private decimal _currentBidPrice;

        public decimal CurrentBidPrice
        {
            get { return _currentBidPrice; }
            set { SetProperty(ref _currentBidPrice, value); }
        }

        private decimal _selectedAmount;

        public decimal SelectedAmount
        {
            get { return _selectedAmount; }
            // The field is stored first, so the lots are computed from the new amount. Without a
            // margin requirement (no quote yet) there are no lots.
            set
            {
                SetProperty(ref _selectedAmount, value);
                // Example: an amount of 1000 with take profit 0.02 gives a profit target of 20;
                // with 250 margin per lot, CalculateCurrentLots gives 4.00 lots.
                ProfitTarget = TakeProfit * value;
                LargestLoss = StopLoss * value;
                CurrentLots = CurrentQuote.MarginRequired == decimal.Zero ? decimal.Zero : CalculateCurrentLots(CurrentQuote.MarginRequired);
            }
        }

        private decimal _amountMin;

        public decimal AmountMin
        {
            get { return _amountMin; }
            set { SetProperty(ref _amountMin, value); }
        }

        private decimal _amountMax;

        public decimal AmountMax
        {
            get { return _amountMax; }
            set { SetProperty(ref _amountMax, value); }
        }

        private decimal FreeMargin { get; set; }

        private decimal _marginPerLot;

        public decimal MarginPerLot
        {
            get { return _marginPerLot; }
            set
            {
                SetProperty(ref _marginPerLot, value);
                ResetAmountLimits();
            }
        }

        private decimal _takeProfit;

        public decimal TakeProfit
        {
            get { return _takeProfit; }
            set
            {
                // TakeProfit and StopLoss are fractions of the amount (they are logged times 100
                // as percent), so the money targets are derived from the incoming value and the
                // current amount.
                ProfitTarget = SelectedAmount * value;
                SetProperty(ref _takeProfit, value);
            }
        }

        private decimal _stopLoss;

        public decimal StopLoss
        {
            get { return _stopLoss; }
            set
            {
                LargestLoss = SelectedAmount * value;
                SetProperty(ref _stopLoss, value);
            }
        }

        private decimal _askLargestLoss;

        public decimal AskLargestLoss
        {
            get { return _askLargestLoss; }
            set
            {
                if (SelectedSymbol != null) value = Math.Round(value, SelectedSymbol.Digits);
                SetProperty(ref _askLargestLoss, value);
            }
        }

        private decimal _profitTarget;

        public decimal ProfitTarget
        {
            get { return _profitTarget; }
            set
            {
                // Rounded to the symbol's Digits once a symbol is chosen; with 2 digits, 12.3456
                // is stored as 12.35.
                if (SelectedSymbol != null) value = Math.Round(value, SelectedSymbol.Digits);
                SetProperty(ref _profitTarget, value);
            }
        }

        private decimal _largestLoss;

        public decimal LargestLoss
        {
            get { return _largestLoss; }
            set
            {
                if (SelectedSymbol != null) value = Math.Round(value, SelectedSymbol.Digits);
                SetProperty(ref _largestLoss, value);
            }
        }

        private decimal _currentLots;

        public decimal CurrentLots
        {
            get { return _currentLots; }
            set { SetProperty(ref _currentLots, value); }
        }

        private bool _isProcessing;

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { SetProperty(ref _isProcessing, value); }
        }

        private bool _isTradeAvailable;

        public bool IsTradeAvailable
        {
            get { return _isTradeAvailable; }
            set { SetProperty(ref _isTradeAvailable, value); }
        }

        public MidlineTradingViewModel(
            ISymbolSpy symbolSpy,
            IFxConfigurationStorage fxConfigurationStorage,
            IProgressViewModel progressViewModel,
            NewOrderModel newOrderModel,
            ForexTradeModel forexModel,
            IEventAggregator eventAggregator)
        {
            // Named after the runtime type, so a derived class logs under its own name.
            Logger = LogManager.GetLogger(GetType().Name);

            _symbolSpy = symbolSpy;
            _fxConfigurationStorage = fxConfigurationStorage;
            _progressViewModel = progressViewModel;
            _newOrderModel = newOrderModel;
            _forexModel = forexModel;

            _newOrderModel.FxCallback += _newOrderModel_FxCallback;
            // Requests published elsewhere take the same confirmation path as those built here.
            eventAggregator.GetEvent<CompositePresentationEvent<FxRequest>>().Subscribe(DoRequest);

            _symbolSpy.SymbolSelected += SymbolSpyOnSymbolSelected;

            _fxConfigurationStorage.ConfigurationUpdated += UpdateFxConfiguration;

            _forexModel.QuotesUpdated += _forexModel_QuotesUpdated;

            // Private; it only caps AmountMax the next time ResetAmountLimits runs.
            _forexModel.FreeMarginUpdated += (obj) => FreeMargin = Convert.ToDecimal(obj);

            BidCommand = new DelegateCommand(() => SendForexRequest(ForexAction.Sell));

            AskCommand = new DelegateCommand(() => SendForexRequest(ForexAction.Buy));

            // Set before UpdateFxConfiguration, so IsTradeAvailable ends up reflecting whether any
            // symbols are configured.
            CurrentQuote = new BoQuote() { Ask = Decimal.Zero, Bid = Decimal.Zero };

            IsProcessing = false;

            UpdateFxConfiguration();

        }

        private void _newOrderModel_FxCallback(FxRequest request, BoRequestCallback callback)
        {
            _progressViewModel.Callback(request, callback);
            var requestText = request?.ToStringLocalized();
            // The progress view model is told of every callback first; only errors produce a
            // dialog, with two extra explanation lines when trading is disabled.
            if (callback.IsError)
            {
                var sb = new StringBuilder();
                sb.AppendLine(requestText);
                sb.AppendLine(callback.Error.ToStringLocalized());
                switch (callback.Error)
                {
                    case RetCodes.MT5_RetCode_TRADE_DISABLED:
                        sb.AppendLine(Properties.TranslationsRetCodes.TradeNotAllowedDescription1);
                        sb.AppendLine(Properties.TranslationsRetCodes.TradeNotAllowedDescription2);
                        break;
                }
                Localization.UnableOpen.ShowMessageAsync(sb.ToString(), ConfirmDialogSettings);
            }
            // Cleared on success and failure alike, ending the processing state begun in
            // SendForexRequest.
            IsProcessing = false;
        }

        private void _forexModel_QuotesUpdated(BoQuote obj)
        {
            // Quotes for other symbols, and any quote while no symbol is selected, are ignored.
            if (SelectedSymbol?.Symbol == obj.Symbol)
            {
                CurrentQuote = obj;
                ResetAmountLimits();
            }
        }

        /// <summary>
        /// On FxSymbols update
        /// </summary>
        private void UpdateFxConfiguration()
        {
            // Update available symbols
            Symbols = _fxConfigurationStorage.GetFxSymbols().ToList();

            // Set status availability
            IsTradeAvailable = Symbols.Any();
        }

        /// <summary>
        /// Change symbol when symbolSpy updated
        /// </summary>
        /// <param name="symbol"></param>
        private void SymbolSpyOnSymbolSelected(string symbol)
        {
            var newSelected = Symbols?.FirstOrDefault(s => s.Symbol == symbol);
            // A symbol missing from the configured list leaves the current selection unchanged.
            if (newSelected != null)
            {
                SelectedSymbol = newSelected;
            }
        }

        private void SendForexRequest(ForexAction action)
        {
            // Set first; both early exits below clear it again, and otherwise it is cleared by the
            // order callback or by a declined confirmation.
            IsProcessing = true;

            FxRequest order = null;
            Logger.Info($"{action} button pressed");
            try
            {
                if (SelectedSymbol == null)
                {
                    throw new InvalidOperationException("SelectedSymbol == null");
                }

                // Both bounds are inclusive: with AmountMin 3 and AmountMax 1000, amounts of 3 and
                // 1000 pass.
                if (AmountMin > SelectedAmount || SelectedAmount > AmountMax)
                {
                    Localization.InvalidData.ShowMessageAsync(Localization.Amount, ConfirmDialogSettings);

                    Logger.Warn($"Wrong selected amount {AmountMin} < {SelectedAmount} < {AmountMax}");
                    IsProcessing = false;
                    return;
                }

                var selectedSymbol =
                    $"SelectedSymbol: {SelectedSymbol}," +
                    $"Currency: margin={SelectedSymbol.CurrencyMargin} profit={SelectedSymbol.CurrencyProfit}," +
                    $"Digits: {SelectedSymbol.Digits}" +
                    $"Lots: {SelectedSymbol.Min}-{SelectedSymbol.Max}, step: {SelectedSymbol.Step}";

                Logger.Debug(selectedSymbol);
                Logger.Debug($"Amount: {SelectedAmount}");
                Logger.Debug($"SL %: {StopLoss * 100}");
                Logger.Debug($"TP %: {TakeProfit * 100}");

                var marginPerLot = CurrentQuote.MarginRequired;
                Logger.Debug($"Margin per Lot: {marginPerLot}");

                var currentLots = CalculateCurrentLots(marginPerLot);
                Logger.Debug($"Current lots: {currentLots}");

                // Take profit and stop loss become price distances: the money target divided by
                // delta per lot times lots. Example: amount 1000, take profit 0.02, delta per lot
                // 10 and 4 lots give 20 / 40 = 0.5. A zero delta or zero lots makes the decimal
                // division throw, which the catch below handles.
                var deltaPerLot = CurrentQuote.DeltaPerLot;

                Logger.Debug($"Delta Per Lot {deltaPerLot}");

                // Take Profit
                var tp = (SelectedAmount * TakeProfit) / (deltaPerLot * currentLots);

                // Stop Loss
                var sl = (SelectedAmount * StopLoss) / (deltaPerLot * currentLots);

                var currentPrice = GetCurrentQuotePrice(action);

                Logger.Debug($"CurrentPrice {currentPrice}");

                // The request carries the lot count, symbol, entry price and the two distances
                // computed above; ToBinaryAction maps the forex action to the trade action type.
                order = FxRequest.Create(ToBinaryAction(action), currentLots, SelectedSymbol.Symbol, currentPrice, sl, tp);

                DoRequest(order);
            }
            catch (Exception e)
            {
                // Any failure in the block, including a missing symbol or a zero divisor, ends
                // processing and is only logged; no dialog is shown.
                IsProcessing = false;
                Logger.Warn($"Unable to open forex trade {order}", e);
            }
        }
        //Ask is Buy
        private decimal GetCurrentQuotePrice(ForexAction action)
        {
            switch (action)
            {
                case ForexAction.Buy:
                    return CurrentQuote.Ask;
                case ForexAction.Sell:
                // Any value other than Buy gets the Bid price.
                default:
                    return CurrentQuote.Bid;
            }
        }

        //Ask is Buy
        private TradeAction ToBinaryAction(ForexAction action)
        {
            switch (action)
            {
                case ForexAction.Buy:
                    return TradeAction.Buy;
                case ForexAction.Sell:
                    return TradeAction.Sell;
                default:
                    // Thrown for any other action; SendForexRequest catches it.
                    throw new Exception("Wrong Action cast");
            }
        }

        private void DoRequest(FxRequest request)
        {
            try
            {
                // Confirm returns a task whose continuation receives the user's choice; only
                // exceptions thrown while starting the confirmation are caught here.
                _progressViewModel.Confirm(request.ToStringLocalized())
                .ContinueWith(t => OnSubmitConfirmed(t.Result, request));
            }
            catch (Exception e)
            {
                SubmitExceptionHandler(request, e);
            }
        }

        private void OnSubmitConfirmed(bool confirmed, FxRequest request)
        {
            if (!confirmed)
            {
                // A declined confirmation ends processing without sending anything.
                IsProcessing = false;
                return;
            }

            try
            {
                // The progress entry is keyed by the request's Guid, and the creation time is
                // stamped in local time just before sending.
                _progressViewModel.ShowProgress(request.Guid, request.ToStringLocalized());
                // Set request time
                request.Created = DateTime.Now;

                _newOrderModel.SendRequest(request);
            }
            catch (Exception ex)
            {
                SubmitExceptionHandler(request, ex);
            }
        }

        private void SubmitExceptionHandler(FxRequest request, Exception ex)
        {
            Logger.Warn("Unable to open forex trade" + request, ex);

            // Reports the failure to the progress view model as an error callback with an empty
            // Guid and the invalid-request code.
            _progressViewModel.Callback(request, BoRequestCallback.CreateError(Guid.Empty, RetCodes.MT5_RetCode_INVALID, Localization.InvalidData));

        }

        /// <summary>
        /// Calculate virtual Lots count
        /// </summary>
        /// <param name="margin">Price of 1 virtual Lot</param>
        /// <returns>Virtual lots count</returns>
        private decimal CalculateCurrentLots(decimal margin)
        {
            // Example: amount 1000 with margin 300 gives 3.333…, truncated to 3.33 lots; a zero
            // margin would throw, which SelectedAmount avoids by checking first.
            return RoundDown(SelectedAmount / margin, 2);
            
        }

        /// <summary>
        /// Set available limits when quotes, orders or settings updated
        /// </summary>
        private void ResetAmountLimits()
        {
            if (SelectedSymbol != null && CurrentQuote.MarginRequired != decimal.Zero)
            {
                // Example: a lot range of 0.01 to 100 at 250 margin per lot gives AmountMin
                // ceil(2.5) = 3 and AmountMax floor(25000) = 25000. Without a symbol or a margin
                // requirement the previous limits are kept.
                AmountMin = Math.Ceiling((SelectedSymbol.Min * CurrentQuote.MarginRequired));
                AmountMax = Math.Floor((SelectedSymbol.Max * CurrentQuote.MarginRequired));

                if (AmountMax > FreeMargin)
                {
                    // Caps the maximum at the free margin, snapped down to whole hundredths of a
                    // lot: free margin 1001 at 250 per lot gives 4.004, truncated to 4.00, so
                    // AmountMax becomes 1000.
                    AmountMax = RoundDown(FreeMargin / CurrentQuote.MarginRequired, 2) * CurrentQuote.MarginRequired;
                }
            }
        }

        /// <summary>
        /// Округляет вниз до заданного знака
        /// </summary>
        /// <param name="number">Округляемое число</param>
        /// <param name="digits">Знак округления</param>
        /// <returns></returns>
        private static decimal RoundDown(decimal number, int digits)
        {
            number *= 1.00M;
            var valueD = Convert.ToDecimal(Math.Pow(10, digits));
            // Scales by 10 to the power digits, floors and scales back: 3.339 with digits 2 gives
            // 333.9, floored to 333, so 3.33. Negative numbers move away from zero, so -1.231
            // gives -1.24. The final round keeps two decimals whatever digits is.
            var res = Math.Floor(number * valueD) / valueD;
            return decimal.Round(res * 1.00M, 2, MidpointRounding.AwayFromZero);
        }
    }
}
