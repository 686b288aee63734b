/*
 * Holds stop-loss and take-profit amounts that follow the account balance reported by the trade
 * model's proxy client. The constructor subscribes to balance updates and then reads the current
 * balance. Each new balance goes through the private Balance setter, which refreshes TPlimit,
 * pulls the two amounts back into range and raises BalanceChanged. All three setters share one
 * lock, and C# locks are reentrant, so the Balance setter can call the StopLoss and TakeProfit
 * setters on the same thread without deadlocking.
 */
using Client.GUI.Base.Data;
using Client.GUI.Base.Models;
using System;
using System.Diagnostics.Contracts;

namespace TradeEA.Client.ViewModels
{
    /// <summary>
    /// StopLoss and TakeProfit values base class
    /// </summary>
    public class AutoBalanceValuesBase : BindableBaseExt
    {
        /// <summary>
        /// Starts with an empty handler, so invoking it never needs a null check.
        /// </summary>
        public event Action<double> BalanceChanged = b => { };
        private readonly IAutoTradeModelBase _tradeModel;
        // lock for balance read and set
        private readonly Object _lock = new Object();
        private double _stopLoss;
        private double _takeProfit;
        private double _balance;
        private double _tplimit;

        public AutoBalanceValuesBase(IAutoTradeModelBase tradeModel)
        {
            _tradeModel = tradeModel;
            _tradeModel.ProxyClient.BalanceUpdated += balance => Balance = balance;
            Balance = _tradeModel.ProxyClient.Balance;

        }

        public double StopLoss
        {
            get
            {
                return _stopLoss;
            }
            set
            {
                
                lock (_lock)
                {
                    // Rounds
                    var oldValue = _stopLoss;
                    var newValue = value;

                    // Changes smaller than 0.005 are ignored, so setting 10.003 after 10 keeps the
                    // stored value and raises no notification.
                    if (Math.Abs(oldValue - newValue) < 0.005) return;
                    // A zero or negative stop loss, or one above the balance, is replaced by
                    // the balance rounded down; for a balance of 1234.56 it becomes 1234.
                    if ((newValue <= 0) || (newValue > Balance))
                    {
                        value = Math.Floor(_balance);
                    }
                    SetProperty(ref _stopLoss, value);
                }
            }
        }

        /// <summary>
        /// Gain when trade is on and start next cycle
        /// </summary>
        public double TakeProfit
        {
            get
            {
                return _takeProfit;
            }
            set
            {
                lock (_lock)
                {
                    // Rounds
                    var oldValue = _takeProfit;
                    var newValue = value;

                    if (Math.Abs(oldValue - newValue) < 0.005) return;
                    // A positive take profit below the balance is raised to the balance rounded
                    // up: with a balance of 1234.56, 1000 becomes 1235; zero or negative values
                    // are kept as given.
                    if (newValue > 0 && newValue < Balance)
                    {
                        value = Math.Ceiling(_balance);
                    }
                    SetProperty(ref _takeProfit, value);
                }
            }
        }

        public double Balance
        {
            get { return _balance; }
            private set
            {
                lock (_lock)
                {
                    SetPropertyWithoutLogging(ref _balance, value);
                    // Set TPlimit read only value
                    TPlimit = _balance + 50000;

                    // Correct TP & SL values
                    if (TakeProfit > 0 && value > TakeProfit) TakeProfit = Math.Ceiling(value);
                    // The take profit check just above lifts a positive take profit that the new
                    // balance has passed; this line resets the stop loss to the floored balance
                    // when it is about zero or now exceeds the balance, e.g. a balance of 900.7
                    // with a stop loss of 1000 gives 900.
                    if ((Math.Abs(StopLoss) < 0.05) || (value < StopLoss)) StopLoss = Math.Floor(value);

                    // Raised last, after both amounts have been corrected, so listeners see
                    // consistent values.
                    BalanceChanged(value);
                }
            }
        }
        public double TPlimit
        {
            get { return _tplimit; }
            private set
            {
                SetPropertyWithoutLogging(ref _tplimit, value);
            }
        }
    }
}
