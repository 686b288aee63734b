/*
 * Holds the trade-entry form state (symbol, action type, payout interval, amount and deviation)
 * and turns a button press into a BoRequest. The symbol list is rebuilt from the configuration
 * storage when that storage or IsAuto changes, and display names are then filled in from the
 * translation storage. Quote updates set CurrentPrice only for the selected symbol, and an
 * external symbol spy can switch the selection while CanChangeSymbol is true. Submission runs
 * OnSubmit, then DoRequest, which waits for the progress view model's confirmation, then
 * OnSubmitConfirmed, which shows progress and raises RequestSubmitted. Failures on this path go to
 * SubmitExceptionHandler, which reports an InvalidData callback.
 */
namespace TradeEA.Client.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using global::Client.GUI.Base.Data;
    using global::Client.GUI.Base.Extensions;
    using global::Client.GUI.Base.Hooking;
    using global::Client.GUI.Base.Models;
    using global::Client.GUI.Base.Properties;
    using global::Client.GUI.Base.Storages;

    using Microsoft.Practices.Prism.Commands;

    using NLog;

    using Shared.Public;

    using TradePlugin.Proxy.Data;

    using RetCodes = TradePlugin.Proxy.Data.RetCodes;

    internal sealed class ActionViewModel : BindableBaseExt, IActionViewModel
    {
        private LocalizedSymbolInfo _selectedSymbol;

        private TradeActionType _selectedActionType;

        private IntervalPayout _selectedInterval;

        private double _selectedAmount;

        private int _selectedDeviation;

        private decimal _currentPrice;

        private decimal _profit;

        private List<LocalizedSymbolInfo> _symbols;

        public LocalizedSymbolInfo SelectedSymbol
        {
            get
            {
                return this._selectedSymbol;
            }

            set
            {
                // The price is reset before the new symbol is stored so the old symbol's bid is
                // not shown against it. It stays 0 until a quote for the new symbol reaches
                // _quotesModel_QuotesUpdated.
                this.CurrentPrice = 0;
                this.SetProperty(ref this._selectedSymbol, value);
            }
        }

        public TradeActionType SelectedActionType
        {
            get
            {
                return this._selectedActionType;
            }

            set
            {
                this.SetProperty(ref this._selectedActionType, value);
            }
        }

        public IntervalPayout SelectedInterval
        {
            get
            {
                return this._selectedInterval;
            }

            set
            {
                this.SetProperty(ref this._selectedInterval, value);
                // Profit depends on both the interval's payout and the amount, so this setter and
                // SelectedAmount's setter both recalculate it.
                this.RecalculateProfit();
            }
        }

        public double SelectedAmount
        {
            get
            {
                return this._selectedAmount;
            }

            set
            {
                this.SetProperty(ref this._selectedAmount, value);
                this.RecalculateProfit();
            }
        }

        /// <summary>
        /// Treats the interval's WinPayout as a percentage of the amount and rounds to 2 decimals.
        /// For example, amount 250 with WinPayout 85 gives 250 * 85 / 100 = 212.50. With no
        /// interval selected, Profit keeps its previous value.
        /// </summary>
        private void RecalculateProfit()
        {
            if (this.SelectedInterval != null)
            {
                decimal profit = (decimal)this.SelectedAmount * this.SelectedInterval.PayoutInfo.WinPayout
                                     / 100.0M;

                this.Profit = Math.Round(profit, 2);
            }
        }

        public int SelectedDeviation
        {
            get
            {
                return this._selectedDeviation;
            }

            set
            {
                this.SetProperty(ref this._selectedDeviation, value);
            }
        }

        public decimal CurrentPrice
        {
            get
            {
                return this._currentPrice;
            }

            set
            {
                // The non-logging setter is used because this changes on every matching quote.
                this.SetPropertyWithoutLogging(ref this._currentPrice, value);
            }
        }

        public decimal Profit
        {
            get
            {
                return this._profit;
            }

            set
            {
                this.SetPropertyWithoutLogging(ref this._profit, value);
            }
        }

        public int DeviationInterval
        {
            get
            {
                return 1;
            }
        }

        public List<LocalizedSymbolInfo> Symbols
        {
            get
            {
                return this._symbols;
            }

            private set
            {
                this.SetProperty(ref this._symbols, value);
            }
        }

        public string Currency
        {
            get
            {
                // Read from the storage on every get; nothing here raises a change notification
                // for it.
                return this._boConfigurationStorage.ClientInfo.AccountInfo.Currency;
            }
        }

        public ICommand Command { get; private set; }

        private bool _isAuto;
        public bool IsAuto
        {
            get { return this._isAuto; }
            // This setter raises no property change notification itself. It swaps the symbol list
            // by calling UpdateConfiguration, which passes IsAuto to GetBoSymbols. SelectedSymbol
            // is left as it was.
            set
            {
                this._isAuto = value;
                this.UpdateConfiguration();
            }
        }

        /// <summary>
        /// Forwards a trade result to the progress view model unchanged.
        /// </summary>
        public void Callback(BoRequest request, BoRequestCallback callback)
        {
            this._progress.Callback(request, callback);
        }

        public bool CanChangeSymbol { get; set; }

        /// <summary>
        /// Starting with an empty handler lets OnSubmitConfirmed raise the event without a null
        /// check.
        /// </summary>
        public event Action<BoRequest> RequestSubmitted = b => { };

        private readonly IBoConfigurationStorage _boConfigurationStorage;
        private readonly IProgressViewModel _progress;
        private readonly OrdersModel _model;
        private readonly QuotesModel _quotesModel;
        private readonly ISymbolsTranslationStorage _symbolsTranslationStorage;
        private IDictionary<string, string> _symbolsTranslation;

        /// <summary>
        /// Subscriptions are made before the first UpdateConfiguration and UpdateLocalization
        /// calls. While the constructor runs, IsAuto is still false, so the non-auto symbol set is
        /// loaded first.
        /// </summary>
        public ActionViewModel(
            IBoConfigurationStorage boConfigurationStorage,
            ISymbolSpy symbolSpy,
            IProgressViewModel progressViewModel,
            OrdersModel model,
            QuotesModel quotesModel,
            ISymbolsTranslationStorage symbolsTranslationStorage)
        {
            this._boConfigurationStorage = boConfigurationStorage;
            this._progress = progressViewModel;
            this._model = model;
            this._quotesModel = quotesModel;
            this._symbolsTranslationStorage = symbolsTranslationStorage;
            this._symbolsTranslationStorage.ConfigurationUpdated += this.UpdateLocalization;
            boConfigurationStorage.ConfigurationUpdated += this.UpdateConfiguration;
            // At this point _symbolsTranslation is still null, so the localization step inside
            // returns early. Names are applied by the UpdateLocalization call that follows.
            this.UpdateConfiguration();
            this.UpdateLocalization();

            this._quotesModel.QuotesUpdated += this._quotesModel_QuotesUpdated;

            symbolSpy.SymbolSelected += this.SymbolSpyOnSymbolSelected;

            this.CanChangeSymbol = true;
            this.Command = new DelegateCommand<object>(this.OnSubmit);

        }

        private void UpdateLocalization()
        {
            this._symbolsTranslation = this._symbolsTranslationStorage.SymbolsDictionary;
            this.UpdateLocalizationSymbols();
        }

        void _quotesModel_QuotesUpdated(BoQuote obj)
        {
            // Compares the quote's symbol with the selected symbol's configuration name; only a
            // match moves CurrentPrice, using the bid.
            if (this.SelectedSymbol?.Configuration?.Name == obj?.Symbol)
            {
                this.CurrentPrice = obj.Bid;
            }
        }

        private void SymbolSpyOnSymbolSelected(string symbol)
        {
            if (!this.CanChangeSymbol)
            {
                return;
            }

            // Matches by exact configuration name; a symbol not in the current list is ignored and
            // the selection is kept.
            LocalizedSymbolInfo matched = this.Symbols.FirstOrDefault(s => s.Configuration.Name == symbol);
            if (matched != null)
            {
                this.SelectedSymbol = matched;
            }
        }

        private void UpdateConfiguration()
        {
            var localizedSymbols = new List<LocalizedSymbolInfo>();
            var symbols = this._boConfigurationStorage.GetBoSymbols(this.IsAuto);
            foreach (var configurationSymbol in symbols)
            {
                localizedSymbols.Add(new LocalizedSymbolInfo(configurationSymbol));
            }

            // Assigned once filled, so bindings read the symbols even before translations come.
            this.Symbols = localizedSymbols;

            this.UpdateLocalizationSymbols();
        }

        private void UpdateLocalizationSymbols()
        {
            // Nothing is done until both a non-empty symbol list and a non-empty translation
            // dictionary exist. Until then, LocalizedName is left untouched.
            if (this.Symbols == null || this._symbolsTranslation == null || !this.Symbols.Any() || !this._symbolsTranslation.Any())
            {
                return;
            }

            var symbols = new List<LocalizedSymbolInfo>();
            foreach (var symbol in this.Symbols)
            {
                string result;
                var isTranslationExist = this._symbolsTranslation.TryGetValue(symbol.Configuration.Name, out result);
                // Falls back to the raw configuration name when the dictionary has no entry for
                // the symbol.
                symbol.LocalizedName = isTranslationExist ? result : symbol.Configuration.Name;
                symbols.Add(symbol);
            }

            // The same items are put into a new list so SetProperty sees a different reference and
            // raises a change notification, which makes bound lists re-read the renamed items.
            this.Symbols = symbols;
        }

        private void OnSubmit(object arg)
        {
            BoRequest request = null;

            try
            {
                // A missing symbol is thrown rather than returned so it ends in the same error
                // callback as every other failure here.
                if (this.SelectedSymbol == null)
                {
                    throw new InvalidOperationException("SelectedSymbol == null");
                }

                // The command parameter must be a TradeAction. A wrong type, or anything else that
                // throws here such as a null SelectedInterval, is caught below and reported
                // through SubmitExceptionHandler.
                request = BoRequest.Create(
                    (TradeAction)arg,
                    (decimal)this.SelectedAmount,
                    this.SelectedSymbol.Configuration.Name,
                    this.SelectedInterval.Interval,
                    this.SelectedInterval.PayoutInfo.WinPayout,
                    this.SelectedDeviation, this.IsAuto);

                Logger.Info("Action button pressed: " + request);

                this.DoRequest(request);
            }
            catch (Exception ee)
            {
                this.SubmitExceptionHandler(request, ee);
            }
        }

        public void DoRequest(BoRequest request)
        {
            try
            {
                // Confirm's task yields whether the user accepted, and the continuation runs after
                // it. This try only covers the synchronous part, so failures inside the
                // continuation are handled in OnSubmitConfirmed.
                this._progress.Confirm(request.ToStringLocalized()).ContinueWith(t => this.OnSubmitConfirmed(t.Result, request));
            }
            catch (Exception e)
            {
                this.SubmitExceptionHandler(request, e);
            }
        }

        private void OnSubmitConfirmed(bool confirmed, BoRequest request)
        {
            // A declined confirmation drops the request without any callback.
            if (!confirmed)
            {
                return;
            }

            try
            {
                this._progress.ShowProgress(request.Guid, request.ToStringLocalized());
                // Creation is stamped in local time just before subscribers receive the request.
                request.Created = DateTime.Now;
                this.RequestSubmitted(request);
            }
            catch (Exception e)
            {
                this.SubmitExceptionHandler(request, e);
            }
        }

        private void SubmitExceptionHandler(BoRequest request, Exception ex)
        {
            Logger.Warn("Unable to open trade " + request, ex);

            // The error is reported with Guid.Empty, not the request's Guid, since request can
            // still be null when BoRequest.Create was never reached.
            this._progress.Callback(request, BoRequestCallback.CreateError(Guid.Empty, RetCodes.InvalidData, Translations.InvalidData));
        }
    }
}
