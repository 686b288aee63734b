/*
 * Tests single rules beneath the jobs: the balance bounds on stop loss and take profit, and which
 * symbols a form follows. It also covers how a forex request is priced and sized, the time and
 * profit shown for a trade, the requote dialog's order of closing and trading, and connecting
 * again after no connection. Most tests build a Program; the trade and dialog tests build their
 * view models directly, with no server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Core.EventStateMachines;
using Client.Core.Prism;
using Client.GUI.Base.Models;
using Microsoft.Practices.Prism.Events;
using Shared.Public;
using TradeEA.Client.ViewModels;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;
using Xunit;
using Translations = Client.GUI.Base.Properties.Translations;

namespace TradeEA.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// With a balance of 10000, take profit may not be set under it and stop loss not over it,
        /// so 9000 and 20000 are both pulled to 10000. 8000.004 leaves 8000.
        /// </summary>
        [Fact]
        public void StopLossAndTakeProfitAreKeptAroundTheBalance()
        {
            using (var program = new Program())
            {
                var proxy = program.Get<ProxyClient>();
                var auto = program.Get<AutoTradeViewModelBase>();

                auto.TakeProfit = 9000;
                Assert.Equal(10000, auto.TakeProfit);
                auto.TakeProfit = 10500;
                auto.StopLoss = 20000;
                Assert.Equal(10000, auto.StopLoss);
                auto.StopLoss = 8000;
                auto.StopLoss = 8000.004;
                Assert.Equal(8000, auto.StopLoss);

                // A 1000 stake at 80% wins at expiry, giving 10000 − 1000 + 1800 = 10800. Take
                // profit, then at 10500, rises to meet the balance, while stop loss stays at 8000.
                proxy.Send(BoRequest.Create(TradeAction.Buy, 1000, "EURUSD", 60, 80, 0, false));
                program.Server.SetPrice("EURUSD", 1.09m);
                program.Pass(60);
                Assert.Equal(10800, auto.TakeProfit);
                Assert.Equal(8000, auto.StopLoss);

                // Three more stakes take the balance to 7800, under the stop loss of 8000, which
                // is pulled down to match. TPlimit stays 50000 above the balance.
                for (var i = 0; i < 3; i++)
                {
                    proxy.Send(BoRequest.Create(TradeAction.Buy, 1000, "EURUSD", 60, 80, 0, false));
                }
                Assert.Equal(7800, auto.StopLoss);
                Assert.Equal(proxy.Balance + 50000, auto.TPlimit);
            }
        }

        /// <summary>
        /// A price for another symbol leaves CurrentPrice at 0. An unknown terminal symbol such as
        /// XAGUSD keeps the form's selection, and after the switch to GBPUSD the earlier GBPUSD
        /// price is not shown.
        /// </summary>
        [Fact]
        public void FormShowsOnlyItsSymbolsPriceAndIgnoresUnknownSymbols()
        {
            using (var program = new Program())
            {
                var form = program.Get<NewOrderViewModel>().Base;
                form.SelectedSymbol = form.Symbols.Single(s => s.Configuration.Name == "EURUSD");

                program.Server.SetPrice("GBPUSD", 1.3m);
                Assert.Equal(0, form.CurrentPrice);
                program.Server.SetPrice("EURUSD", 1.0862m);
                Assert.Equal(1.0862m, form.CurrentPrice);

                program.Server.SelectSymbol("XAGUSD");
                Assert.Equal("EURUSD", form.SelectedSymbol.Configuration.Name);
                program.Server.SelectSymbol("GBPUSD");
                Assert.Equal(0, form.CurrentPrice);
            }
        }

        [Fact]
        public void ForexRequestCarriesPriceLotsAndDistancesAndFreeMarginCapsTheAmount()
        {
            using (var program = new Program())
            {
                FxRequest sent = null;
                // The request is caught from the model's FxCallback event.
                program.Get<NewOrderModel>().FxCallback += (request, callback) => sent = request;
                var forex = program.Get<MidlineTradingViewModel>();
                forex.SelectedSymbol = forex.Symbols.Single(s => s.Symbol == "EURUSD");
                program.Server.Tick();
                program.Server.SetPrice("EURUSD", 1.1m);
                forex.TakeProfit = 0.1m;
                forex.StopLoss = 0.05m;
                forex.SelectedAmount = 1000;
                // Distances are in price: 1000 × 0.1 = 100 target and 1000 × 0.05 = 50 worst loss.
                Assert.Equal(100m, forex.ProfitTarget);
                Assert.Equal(50m, forex.LargestLoss);

                forex.AskCommand.Execute(null);
                Program.WaitFor(() => sent != null);
                // 1000 goes as 1 lot. The buy takes 1.1001, just above the 1.1 set, and the
                // distances go at a hundredth of their value, 0.001 and 0.0005.
                Assert.Equal(TradeAction.Buy, sent.Action);
                Assert.Equal(1.1001m, sent.Price);
                Assert.Equal(1m, sent.Amount);
                Assert.Equal(0.001m, sent.TakeProfit);
                Assert.Equal(0.0005m, sent.StopLoss);

                sent = null;
                forex.BidCommand.Execute(null);
                Program.WaitFor(() => sent != null);
                Assert.Equal(TradeAction.Sell, sent.Action);
                Assert.Equal(1.1m, sent.Price);

                // Two open lots now hold 2000 of margin, so the fresh price caps the amount at
                // 8000.
                program.Server.SetPrice("EURUSD", 1.1m);
                Assert.Equal(8000, forex.AmountMax);

                Program.WaitFor(() => !forex.IsProcessing);
                sent = null;
                // USDJPY has no price yet, so Bid sends nothing. Once 150 arrives, the sell goes
                // at 150.
                forex.SelectedSymbol = forex.Symbols.Single(s => s.Symbol == "USDJPY");
                forex.BidCommand.Execute(null);
                Program.WaitFor(() => !forex.IsProcessing);
                Assert.Null(sent);
                program.Server.SetPrice("USDJPY", 150m);
                forex.BidCommand.Execute(null);
                Program.WaitFor(() => sent != null);
                Assert.Equal(150m, sent.Price);
            }
        }

        [Fact]
        public void TradeProgressStaysWithinItsIntervalAndClosedTradesKeepTheirPrice()
        {
            // The trade opened 15 seconds ago with 60 seconds to run; the ranges leave five
            // seconds for the test's own time. An open stake of 200 at 80% shows 160 (80%), and
            // its ClosePrice follows the price.
            var now = DateTimeOffset.Now;
            var running = new TradeViewModel(Trade(now.AddSeconds(-15), null), TimeSpan.Zero);
            Assert.InRange(running.Elapsed.TotalSeconds, 15, 20);
            Assert.InRange(running.Remaining.TotalSeconds, 40, 45);
            Assert.Equal("160 (80%)", running.ProfitDescription);
            running.SetCurrentPrice(1.2m);
            Assert.Equal(1.2m, running.ClosePrice);

            // A trade opening in the future has no negative elapsed time. A closed one has nothing
            // remaining, shows its loss of 200 and keeps its close price of 1.05.
            Assert.Equal(TimeSpan.Zero, new TradeViewModel(Trade(now.AddSeconds(30), null), TimeSpan.Zero).Elapsed);
            var closed = new TradeViewModel(Trade(now.AddSeconds(-75), now.AddSeconds(-15)), TimeSpan.Zero);
            Assert.Equal(TimeSpan.Zero, closed.Remaining);
            Assert.Equal("-200", closed.ProfitDescription);
            closed.SetCurrentPrice(1.2m);
            Assert.Equal(1.05m, closed.ClosePrice);
        }

        /// <summary>
        /// With no request the text is empty, and an interval of 300 seconds reads 5 min.
        /// TradeAgain closes the dialog before it trades; Cancel only closes.
        /// </summary>
        [Fact]
        public void RequoteDialogClosesBeforeTradingAgain()
        {
            var dialog = new RequoteDialogViewModel();
            var steps = new List<string>();
            dialog.RequestClose += (s, e) => steps.Add("close");
            dialog.TradeAction = () => steps.Add("trade");
            Assert.Equal("", dialog.RequestStringFormat());
            dialog.Request = BoRequest.Create(TradeAction.Buy, 100, "EURUSD", 300, 85, 2, false);
            dialog.Message = dialog.RequestStringFormat();

            Assert.Equal(Translations.TradeDisabledRequote + " " + Environment.NewLine + "Buy,Amount: 100,Symbol: EURUSD,Interval: 5 min,Slippage: 2,Payout: 85.", dialog.Message);
            dialog.TradeAgain.Execute(null);
            dialog.Cancel.Execute(null);
            Assert.Equal(new[] { "close", "trade", "close" }, steps);
        }

        /// <summary>
        /// Before connecting, a send fails with NoConnection. The connection state machine, once
        /// resolved, connects when ConnectionStartEvent is published, and the next send goes
        /// through at once.
        /// </summary>
        [Fact]
        public void LostConnectionIsStartedAgain()
        {
            using (var program = new Program(false))
            {
                var proxy = program.Get<ProxyClient>();
                program.Get<ConnectionStateMachine>();
                Assert.Equal(RetCodes.NoConnection, proxy.Send(BoRequest.Create(TradeAction.Buy, 10, "EURUSD", 60, 80, 0, false)).Error);

                program.Get<IEventAggregator>().GetEvent<ConnectionStartEvent>().Publish(null);

                Assert.False(proxy.Send(BoRequest.Create(TradeAction.Buy, 10, "EURUSD", 60, 80, 0, false)).IsError);
                Assert.Equal("DLS-Demo", proxy.ClientInfo.AccountInfo.Server);
            }
        }

        /// <summary>
        /// Opened at openTime with a 60-second expiry and a stake of 200 at 80%. With a close time
        /// it carries its loss of 200, and its close price is 1.05 either way.
        /// </summary>
        private static Trade Trade(DateTimeOffset openTime, DateTimeOffset? closeTime)
        {
            return new Trade
            {
                Symbol = "EURUSD",
                Action = TradeAction.Buy,
                Amount = 200,
                Payout = 80,
                OpenPrice = 1.1m,
                ClosePrice = 1.05m,
                OpenTime = openTime,
                ExpirationTime = openTime.AddSeconds(60),
                CloseTime = closeTime,
                Profit = closeTime.HasValue ? -200 : 0
            };
        }
    }
}
