/*
 * Extends the auto-trade base view model with a balance-dependent Limit, a trade count, a minute
 * limit, a selection type and the server time, and starts an auto-trading run on submit. Limit is
 * computed from Balance once in the constructor and again on every BalanceChanged, while
 * ServerTime follows the server time model's updates. OnSubmit records the starting balance and
 * packs the current settings into AutoRequestParams for AutoTradeModel.Start.
 */
namespace TradeEA.Client.ViewModels
{
    using System;

    using global::Client.GUI.Base.Data;
    using global::Client.GUI.Base.Models;

    using MahApps.Metro.Controls.Dialogs;

    using TradePlugin.Proxy.Data;

    public class AutoTradeViewModel : AutoTradeViewModelBase
    {
        private double _limit;
        private int _minutesLimit;
        private int _numberOfTrades;
        private AutoSelectionEnum _tradeType;
        private DateTime _serverTime;

        public double Limit
        {
            get
            {
                return this._limit;
            }

            private set
            {
                this.SetProperty(ref this._limit, value);
            }
        }

        /// <summary>
        /// Maps the balance to a tiered cap; anything below 5000 (including negatives) is returned
        /// unchanged. For example, 3000 gives 3000, 75000 gives 10000, 150000 gives 20000 and
        /// 300000 gives 50000.
        /// </summary>
        private double GetValidLimit(double balance)
        {
            if (balance >= 5000 && balance < 50000)
            {
                return 5000;
            }

            if (balance >= 50000 && balance < 100000)
            {
                return 10000;
            }

            if (balance >= 100000 && balance < 300000)
            {
                return 20000;
            }

            if (balance >= 300000)
            {
                return 50000;
            }

            return balance;
        }

        public int MinutesLimit
        {
            get
            {
                return this._minutesLimit;
            }

            set
            {
                this.SetProperty(ref this._minutesLimit, value);
            }
        }

        public int NumberOfTrades
        {
            get
            {
                return this._numberOfTrades;
            }

            set
            {
                this.SetProperty(ref this._numberOfTrades, value);
            }
        }

        public AutoSelectionEnum TradeType
        {
            get
            {
                return this._tradeType;
            }

            set
            {
                this.SetProperty(ref this._tradeType, value);
            }
        }

        public DateTime ServerTime
        {
            get
            {
                return this._serverTime;
            }

            private set
            {
                this.SetPropertyWithoutLogging(ref this._serverTime, value);
            }
        }

        public AutoTradeViewModel(AutoTradeModel tradeModel, IActionViewModel actionViewModel, IDialogCoordinator dialogCoordinator, ServerTimeModel serverTimeModel) : base(tradeModel, actionViewModel, dialogCoordinator)
        {
            this.BalanceChanged += this.Base_BalanceChanged;
            serverTimeModel.ServerTimeUpdated += this.ServerTimeModelOnServerTimeUpdated;
            // Called directly once so Limit is valid before the first BalanceChanged arrives.
            Base_BalanceChanged(this.Balance);
        }

        private void Base_BalanceChanged(double obj)
        {
            this.Limit = GetValidLimit(obj);
        }

        private void ServerTimeModelOnServerTimeUpdated(DateTime dateTime)
        {
            this.ServerTime = dateTime;
        }

        protected override void OnSubmit(BoRequest request)
        {
            // InitialBalance keeps the balance at the start of the run, and Profit comes from the
            // base view model's current Profit. Start is only reached when _tradeModel is an
            // AutoTradeModel; otherwise submission does nothing.
            this.InitialBalance = this.Balance;
            var parameters = new AutoRequestParams
                {
                    Profit = (double)this.Base.Profit,
                    InitialBalance = this.Balance,
                    TakeProfit = this.TakeProfit,
                    StopLoss = this.StopLoss,
                    Time = this.MinutesLimit,
                    NumberOfTrades = this.NumberOfTrades,
                    Type = this.TradeType
                };

            (this._tradeModel as AutoTradeModel)?.Start(request, parameters);
        }
    }
}
