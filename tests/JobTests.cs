using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Client.GUI.Base.Data;
using Client.GUI.Base.Hooking;
using Client.GUI.Base.Models;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Events;
using Shared.Public;
using TradeEA.Client.ViewModels;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;
using Xunit;

namespace TradeEA.Tests
{
    /// <summary>
    /// One test a job, driving the view models as the screens do.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// A stake of 100 on EURUSD at the first interval's 80% payout, so Profit reads 80 before
        /// anything is sent.
        /// </summary>
        [Fact]
        public void ManualTradeOpensAndIsListed()
        {
            using (var program = new Program())
            {
                var form = Fill(program.Get<NewOrderViewModel>().Base, "EURUSD", 100);
                var orders = program.Get<OrdersViewModel>();
                Assert.Equal(80m, form.Profit);

                // With one-click trading on, Execute sends the buy without a confirming dialog.
                // The trade is listed from another thread, hence the wait.
                form.Command.Execute(TradeAction.Buy);

                Program.WaitFor(() => orders.Trades.Count == 1);
                program.Server.SetPrice("EURUSD", 1.0855m);
                // The stake is taken when the trade opens, so 10000 falls to 9900 while it still
                // runs. An open trade's ClosePrice follows the latest price, and its
                // ProfitDescription shows the possible win with its percent.
                Assert.Equal(9900, program.Get<ProxyClient>().Balance);
                Assert.Equal(1.0855m, orders.Trades[0].ClosePrice);
                Assert.Equal("80 (80%)", orders.Trades[0].ProfitDescription);
            }
        }

        /// <summary>
        /// Requests published on the aggregator must reach the proxy through the forms that listen
        /// for them.
        /// </summary>
        [Fact]
        public void RequoteTradeAgainReachesTheForms()
        {
            using (var program = new Program())
            {
                var proxy = program.Get<ProxyClient>();
                var freeMargin = 0d;
                proxy.FreeMarginUpdated += m => freeMargin = m;
                // Resolved only so that both forms exist and listen before the two events are
                // published.
                program.Get<NewOrderViewModel>();
                program.Get<MidlineTradingViewModel>();
                var events = program.Get<IEventAggregator>();

                events.GetEvent<CompositePresentationEvent<BoRequest>>().Publish(BoRequest.Create(TradeAction.Sell, 50, "GBPUSD", 60, 78, 0, false));
                events.GetEvent<CompositePresentationEvent<FxRequest>>().Publish(FxRequest.Create(TradeAction.Buy, 2, "EURUSD", 1.0851m, 0, 0));

                // Only the binary option is listed in Trades. Free margin is expected at 9950 −
                // 2000: the sell's stake of 50 leaves 9950, and 2 forex lots hold 2000, at the
                // 1000 a lot the forex test shows.
                Program.WaitFor(() => proxy.Trades.Length == 1 && freeMargin == 9950 - 2000);
                Assert.Equal(TradeAction.Sell, proxy.Trades[0].Action);
            }
        }

        /// <summary>
        /// An automatic run of two trades, each started after the last one expires, stops by itself
        /// and reports once through the dialog coordinator.
        /// </summary>
        [Fact]
        public void AutomaticRunTradesUntilItsBoundAndLimitFollowsTheBalance()
        {
            using (var program = new Program())
            {
                var auto = (AutoTradeViewModel)program.Get<AutoTradeViewModelBase>();
                var form = Fill(auto.Base, "EURUSD", 100);
                // The automatic form is its own instance, not the manual one, and it lists only
                // symbols whose configuration allows automatic trading.
                Assert.NotSame(program.Get<NewOrderViewModel>().Base, form);
                Assert.DoesNotContain(form.Symbols, s => !s.Configuration.IsAutoAllowed);
                // With a balance of 10000, the limit starts at 5000.
                Assert.Equal(5000, auto.Limit);
                auto.StopLoss = 5000;
                auto.NumberOfTrades = 2;

                form.Command.Execute(TradeAction.Buy);

                // The first request is numbered #1000. The run keeps its own symbol when the
                // terminal selects GBPUSD.
                Program.WaitFor(() => auto.RequestDescription != null && auto.RequestDescription.EndsWith(": #1000"));
                Assert.True(auto.IsRunning);
                program.Server.SelectSymbol("GBPUSD");
                Assert.Equal("EURUSD", form.SelectedSymbol.Configuration.Name);
                // Each 60-second step expires the running trade. The first step starts #1001; the
                // second ends the run, clears the description and leaves one recorded message.
                program.Pass(60);
                Assert.EndsWith(": #1001", auto.RequestDescription);
                program.Pass(60);
                Assert.False(auto.IsRunning);
                Assert.Null(auto.RequestDescription);
                Assert.Single(program.Messages);

                var proxy = program.Get<ProxyClient>();
                // Six stakes of 1000 bring the balance to 4000, below the starting limit of 5000,
                // and the limit must follow it down.
                for (var i = 0; i < 6; i++)
                {
                    proxy.Send(BoRequest.Create(TradeAction.Buy, 1000, "EURUSD", 300, 85, 0, false));
                }
                Assert.Equal(proxy.Balance, auto.Limit);
            }
        }

        /// <summary>
        /// Forex amounts turn into lots at 1000 a lot, keeping two places: 1234 gives 1.23 lots and
        /// 1230 of margin.
        /// </summary>
        [Fact]
        public void ForexTradeTakesItsAmountWithinTheLimits()
        {
            using (var program = new Program())
            {
                var freeMargin = 0d;
                program.Get<ProxyClient>().FreeMarginUpdated += m => freeMargin = m;
                var forex = program.Get<MidlineTradingViewModel>();
                forex.SelectedSymbol = forex.Symbols.Single(s => s.Symbol == "EURUSD");
                forex.SelectedAmount = 100;
                // No lots show before prices reach the form. After a tick and a price, the amount
                // range becomes 10 to 10000.
                Assert.Equal(0, forex.CurrentLots);
                program.Server.Tick();
                program.Server.SetPrice("EURUSD", 1.1m);
                Assert.Equal(10, forex.AmountMin);
                Assert.Equal(10000, forex.AmountMax);

                // 5 is below the minimum of 10, so Ask is refused at once and nothing stays
                // processing.
                forex.SelectedAmount = 5;
                forex.AskCommand.Execute(null);
                Assert.False(forex.IsProcessing);

                forex.SelectedAmount = 1234;
                Assert.Equal(1.23m, forex.CurrentLots);
                forex.AskCommand.Execute(null);
                Program.WaitFor(() => freeMargin == 10000 - 1230);
                Program.WaitFor(() => !forex.IsProcessing);
            }
        }

        /// <summary>
        /// Sell 200 on GOLD; at expiry the server closes it at the price set by then.
        /// </summary>
        [Fact]
        public void OrderClosesAtExpiryWithItsProfit()
        {
            using (var program = new Program())
            {
                var orders = program.Get<OrdersViewModel>();
                var form = Fill(program.Get<NewOrderViewModel>().Base, "GOLD", 200);
                form.Command.Execute(TradeAction.Sell);
                Program.WaitFor(() => orders.Trades.Count == 1);

                program.Server.SetPrice("GOLD", 2349m);
                program.Pass(60);

                var trade = orders.Trades.Single();
                Assert.NotNull(trade.Trade.CloseTime);
                Assert.Equal(2349m, trade.ClosePrice);
                // A win of 150 on a stake of 200 returns 350, so the balance is 10000 − 200 + 350
                // = 10150.
                Assert.Equal("150", trade.ProfitDescription);
                Assert.Equal(10150, program.Get<ProxyClient>().Balance);
            }
        }

        /// <summary>
        /// The main window is put together by hand. Setting the settings view model must carry the
        /// Always topmost choice to the settings model and make the window topmost, with closing
        /// still allowed.
        /// </summary>
        [Fact]
        public void SettingsReachTheMainWindow()
        {
            using (var program = new Program())
            {
                // Built as the container builds it, less the settings dialog, a WPF control.
                var main = new MainWindowViewModel(program.Get<ForegroundTracker>(), program.Get<ISettingsModel>(), program.Get<AccountInfo>(), program.Get<IDialogCoordinator>())
                {
                    UpdateViewModel = program.Get<IUpdateViewModel>()
                };
                Assert.Equal("DLS", main.Title);
                Assert.False(main.IsTopmost);

                program.Get<ISettingsViewModel>().Settings = new Settings { TopmostType = TopmostType.Always };

                Assert.Equal(TopmostType.Always, program.Get<ISettingsModel>().Settings.TopmostType);
                Assert.True(main.IsTopmost);
                Assert.True(main.WindowClosing.CanExecute(null));
            }
        }

        [Fact]
        public void TerminalSymbolIsFollowedWithItsTranslation()
        {
            // Not connected at first, so the Symbols changes seen while connecting can be checked:
            // none of them may leave the manual list empty.
            using (var program = new Program(false))
            {
                var manual = program.Get<NewOrderViewModel>().Base;
                var listed = new List<int>();
                ((INotifyPropertyChanged)manual).PropertyChanged += (s, e) => { if (e.PropertyName == "Symbols") listed.Add(manual.Symbols.Count); };
                program.Get<ProxyClient>().Connect();
                Assert.DoesNotContain(0, listed);
                var auto = program.Get<AutoTradeViewModelBase>().Base;
                var forex = program.Get<MidlineTradingViewModel>();
                var autoSymbol = auto.SelectedSymbol;

                // The terminal selecting USDJPY moves the manual and forex forms but not the
                // automatic one. Names shown are translated, as USD/JPY and Gold.
                program.Server.SelectSymbol("USDJPY");

                Assert.Equal("USD/JPY", manual.SelectedSymbol.LocalizedName);
                Assert.Equal("USDJPY", forex.SelectedSymbol.Symbol);
                Assert.Same(autoSymbol, auto.SelectedSymbol);
                Assert.Equal("Gold", manual.Symbols.Single(s => s.Configuration.Name == "GOLD").ToString());
            }
        }

        /// <summary>
        /// After 30 seconds the clock reads 09:00:30 UTC, and the form shows it at UTC+2 as
        /// 11:00:30. The orders model's offset from local time must match within five seconds
        /// either way, leaving room for the run itself.
        /// </summary>
        [Fact]
        public void ServerTimeIsFollowed()
        {
            using (var program = new Program())
            {
                var form = program.Get<NewOrderViewModel>();
                var orders = program.Get<OrdersModel>();

                program.Pass(30);

                var serverTime = program.Now.ToOffset(TimeSpan.FromHours(2)).DateTime;
                Assert.Equal(serverTime, form.ServerTime);
                Assert.InRange(orders.TimeOffset, serverTime - DateTime.Now - TimeSpan.FromSeconds(5), serverTime - DateTime.Now + TimeSpan.FromSeconds(5));
            }
        }

        /// <summary>
        /// Single throws unless exactly one symbol has that name. The first interval payout is
        /// taken, and the same form is returned so the caller can keep using it.
        /// </summary>
        private static IActionViewModel Fill(IActionViewModel form, string symbol, double amount)
        {
            form.SelectedSymbol = form.Symbols.Single(s => s.Configuration.Name == symbol);
            form.SelectedInterval = form.SelectedSymbol.Configuration.IntervalPayouts[0];
            form.SelectedAmount = amount;
            return form;
        }
    }
}
