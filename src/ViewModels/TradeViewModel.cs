/*
 * Presents one trade in the orders list: its profit text, a progress cell and the timing values a
 * progress control reads. An open trade shows its payout amount and a live ProgressBlock, with
 * ClosePrice fed from quotes through SetCurrentPrice. A closed trade shows its profit and a bold
 * result coloured from its open and close prices. Times are measured by adding the given offset to
 * local time and comparing that with the trade's open time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Client.Core.Prism;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Prism;
using RetCodes = TradePlugin.Proxy.Data.RetCodes;
using Shared.Public;
using TradeEA.Client.Views.UserControls;

namespace TradeEA.Client.ViewModels
{
    public class TradeViewModel : BindableBase
    {
        private readonly TimeSpan _timeOffset;

        private decimal _closePrice;

        public decimal ClosePrice
        {
            get { return _closePrice; }
            private set
            {
                SetProperty(ref _closePrice, value);
            }
        }

        public Trade Trade { get; private set; }

        public TradeViewModel(Trade trade, TimeSpan timeOffset)
        {
            _timeOffset = timeOffset;
            Trade = trade;
            // Starts at the trade's stored close price; for an open trade the orders view then
            // overwrites it with the current quote.
            ClosePrice = trade.ClosePrice;
        }

        public string ProfitDescription
        {
            get
            {
                if (Trade.CloseTime != null)
                {
                    return (Trade.Profit).ToString();
                }

                                // Open trades show the payout amount: amount 200 at payout 80
                                // gives 160, shown as "160 (80%)".
                                var cost = Trade.Amount * Trade.Payout / 100;
                                return string.Format("{0} ({1}%)", cost, Trade.Payout);
            }
        }

        public object ProfitContent
        {
            get
            {
                // A new TextBlock is built on every read.
                var profitInst = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    Text = ProfitDescription
                };

                if (Trade.CloseTime != null)
                {
                    profitInst.Foreground = GetResultColor();
                    profitInst.FontWeight = FontWeights.Bold;
                }

                return profitInst;
            }
        }

        public object ProgressContent
        {
            get
            {
                if (Trade.CloseTime != null)
                {
                    // The result uses the trade's own ClosePrice, not the live ClosePrice of this
                    // view model.
                    var result = Trade.Action.GetResult(
                        decimal.ToDouble(Trade.OpenPrice),
                        decimal.ToDouble(Trade.ClosePrice),
                        Trade.Digits);

                    return new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        TextAlignment = TextAlignment.Center,
                        FontWeight = FontWeights.Bold,
                        Text = result.ToStringLocalized(),
                        Foreground = result.ToBrush(),
                        ToolTip = Trade.CloseTime.Value.ToString("s")
                    };
                }

                // Each read for an open trade builds a new ProgressBlock and publishes it through
                // ProgressInst, replacing the earlier one.
                var userControl = new ProgressBlock
                {
                    Model = this
                };

                ProgressInst = userControl;

                return userControl;
            }
        }

        public TimeSpan Interval
        {
            get { return Trade.ExpirationTime - Trade.OpenTime; }
        }

        public TimeSpan Elapsed
        {
            get
            {
                // The value is clamped between zero and Interval. With a 60 s interval, a shifted
                // time 70 s past open gives 60 s, and a shifted time before open gives zero.
                var elapsed = DateTime.Now + _timeOffset - Trade.OpenTime.DateTime;
                var interval = Interval;
                return elapsed.Ticks < 0 ? TimeSpan.Zero : elapsed > interval ? interval : elapsed;
            }
        }

        public void SetCurrentPrice(decimal price)
        {
            if (Trade.CloseTime == null)
            {
                // Ignored once the trade is closed, so its final price stays.
                ClosePrice = price;
            }
        }

        public TimeSpan Remaining
        {
            // Falls from Interval to zero, because Elapsed is clamped to that span.
            get { return Interval - Elapsed; }
        }

        private Brush GetResultColor()
        {
            return Trade.Action.GetResult(
                decimal.ToDouble(Trade.OpenPrice),
                decimal.ToDouble(Trade.ClosePrice),
                Trade.Digits).ToBrush();
        }

        private ProgressBlock _progressInst;
        public ProgressBlock ProgressInst
        {
            get { return _progressInst; }
            set
            {
                SetProperty(ref _progressInst, value);
            }
        }
    }
}
