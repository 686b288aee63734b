using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.GUI.Base.Communication;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Models;
using Client.GUI.Base.Properties;
using Shared.Public;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;
using Xunit;

namespace TradeEA.Tests
{
    /// <summary>
    /// Runs of 100 on EURUSD for 60 s at 80% against the server stand-in (balance 10000, the
    /// stake taken at the open), on a clock moved by hand.
    /// </summary>
    public class AutoTradeModelTests : IDisposable
    {
        private readonly List<string> _messages = new List<string>();
        private readonly Program _program = new Program();
        private readonly ProxyClient _proxy;
        private readonly AutoTradeModel _model;

        public AutoTradeModelTests()
        {
            _proxy = _program.Get<ProxyClient>();
            _model = _program.Get<AutoTradeModel>();
            _model.MessageRequest += (s, e) => _messages.Add(e.Message);
        }

        public void Dispose()
        {
            _program.Dispose();
        }

        [Fact]
        public void TakeProfitEndsRunOfOppositeTrades()
        {
            // Each win pays back the 100 stake plus 80. The Buy leaves 10080, below 10100, so an
            // opposite Sell follows, and its win brings 10160, which ends the run.
            Start(new AutoRequestParams { TakeProfit = 10100, Type = AutoSelectionEnum.Opposite });
            CloseTrade(1);
            CloseTrade(1);
            AssertEnded(string.Format(Translations.AutoTakeProfitReached, 10160d), TradeAction.Buy, TradeAction.Sell);
        }

        [Fact]
        public void StopLossEndsRunOfSameTrades()
        {
            // With a stop loss of 9850, a lost Buy leaves 9900, still above it, so a second Buy
            // follows; its loss leaves 9800, the figure in the message.
            _model.Start(Request(80), 9850, 0);
            CloseTrade(-1);
            CloseTrade(-1);
            AssertEnded(string.Format(Translations.AutoStopLossReached, 9800d), TradeAction.Buy, TradeAction.Buy);
        }

        [Fact]
        public void TimeEndsRun()
        {
            // Draws give back each stake, so the balance stays at 10000 and only the limit of 2
            // ends this run, after two 60-second trades on the moved clock.
            Start(new AutoRequestParams { Time = 2 });
            CloseTrade(0);
            CloseTrade(0);
            AssertEnded(string.Format(Translations.AutoTimeElapsed, 2), TradeAction.Buy, TradeAction.Buy);
        }

        [Fact]
        public void NumberOfTradesEndsRun()
        {
            // A win, a loss and a draw all count alike: the third closed trade reaches the limit
            // of 3 whatever its result.
            Start(new AutoRequestParams { NumberOfTrades = 3 });
            CloseTrade(1);
            CloseTrade(-1);
            CloseTrade(0);
            AssertEnded(string.Format(Translations.AutoTradesDone, 3), TradeAction.Buy, TradeAction.Buy, TradeAction.Buy);
        }

        [Fact]
        public void StopEndsRunAndNoTradeFollows()
        {
            // Stop comes while the first trade is still open. That trade still expires at the
            // server, and no further trade is opened after it closes.
            Start(new AutoRequestParams());
            _model.Stop();
            CloseTrade(1);
            AssertEnded(string.Format(Translations.AutoStopped, 0), TradeAction.Buy);
        }

        [Fact]
        public void ErrorAnswerEndsRun()
        {
            _model.Start(Request(90), new AutoRequestParams());
            AssertEnded(string.Format(Translations.AutoTradeFailed, RetCodes.Requote.ToStringLocalized()));
        }

        private static BoRequest Request(decimal payout)
        {
            return BoRequest.Create(TradeAction.Buy, 100, "EURUSD", 60, payout, 0, false);
        }

        private void Start(AutoRequestParams parameters)
        {
            _model.Start(Request(80), parameters);
            Assert.True(_model.IsRunning);
        }

        /// <summary>
        /// Expires the open trade with the price moved for it (+1), against it (-1) or not at all.
        /// </summary>
        private void CloseTrade(int favor)
        {
            // Runs keep one trade open at a time, so Single fails if the model opened another
            // before this one closed.
            var trade = _proxy.Trades.Single(t => t.CloseTime == null);
            // The move is 0.001, that is 100 points at five digits, up for a Buy and down for a
            // Sell when favor is +1. For example, a Sell opened at 1.08500 with favor 1 is set to
            // 1.08400.
            var move = favor * 0.001m * (trade.Action == TradeAction.Buy ? 1 : -1);
            // While the model is running it must be tracking this very ticket; after Stop the
            // check only compares the ticket with itself.
            Assert.Equal(trade.Ticket, _model.IsRunning ? _model.Ticket : trade.Ticket);
            _program.Server.SetPrice(trade.Symbol, trade.OpenPrice + move);
            _program.Pass(60);
        }

        private void AssertEnded(string message, params TradeAction[] actions)
        {
            Assert.False(_model.IsRunning);
            Assert.Equal(new[] { message }, _messages);
            Assert.Equal(actions, _proxy.Trades.Select(t => t.Action));
            Assert.All(_proxy.Trades, t => Assert.True(t.CloseTime.HasValue));
        }
    }

    public class UpdateServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("GuiBaseTests").FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Theory]
        [InlineData("2.0.0.0", true)]
        [InlineData("1.5.0.0", false)]
        public void CheckComparesManifestVersion(string version, bool available)
        {
            var service = Service($"<UpdateInfo><Version>{version}</Version><Description>New</Description><Url>http://example.com/setup.exe</Url></UpdateInfo>");
            Version reported = null;
            service.VersionUpdated += v => reported = v;
            Assert.Equal(available, service.CheckForUpdate());
            Assert.Equal(available, service.UpdateAvailable);
            Assert.Equal(new Version(version), reported);
            Assert.Equal("http://example.com/setup.exe", service.UpdateURL);
        }

        [Fact]
        public void UnreadableManifestThrows()
        {
            // A file that is not a manifest surfaces as UpdateNotAvailableException, with the
            // underlying failure kept as its inner exception.
            var e = Assert.Throws<UpdateNotAvailableException>(() => Service("not a manifest").CheckForUpdate());
            Assert.NotNull(e.InnerException);
        }

        private UpdateService Service(string manifest)
        {
            var path = Path.Combine(_folder, "manifest.xml");
            File.WriteAllText(path, manifest);
            return new UpdateService(path, new Version(1, 5, 0, 0));
        }
    }

    public class GuiExtensionsTests
    {
        [Theory]
        [InlineData(5, 10)]
        [InlineData(35, 30)]
        [InlineData(15, 10)]
        [InlineData(16, 20)]
        [InlineData(20, 20)]
        public void FindClosestPicksNearestLowerOnTie(int value, int expected)
        {
            // From {10, 20, 30}: 5, below the set, gives 10; 35, above it, gives 30; 15 lies
            // midway and takes the lower 10; 16 goes to 20.
            Assert.Equal(expected, new SortedSet<decimal> { 10, 20, 30 }.FindClosest(value));
        }

        [Theory]
        [InlineData(0, "0 s")]
        [InlineData(30, "30 s")]
        [InlineData(300, "5 min")]
        [InlineData(90, "1 min 30 s")]
        [InlineData(3600, "1 h")]
        [InlineData(3900, "1 h 5 min")]
        public void ToStringExtLeavesOutZeroParts(int seconds, string expected)
        {
            // 90 s gives 1 min 30 s, and 3900 s gives 1 h 5 min with the zero seconds dropped; a
            // zero span still prints 0 s.
            Assert.Equal(expected, TimeSpan.FromSeconds(seconds).ToStringExt());
        }

        [Theory]
        [InlineData(TradeAction.Buy, 1.08510, TradeResult.Win)]
        [InlineData(TradeAction.Sell, 1.08510, TradeResult.Loss)]
        [InlineData(TradeAction.Buy, 1.085004, TradeResult.Draw)]
        public void GetResultComparesRoundedPrices(TradeAction action, double closePrice, TradeResult expected)
        {
            // At 5 digits, 1.085004 rounds to 1.08500, equal to the open price, so the result is a
            // draw. 1.08510 is 10 points up, which is a Buy win and a Sell loss.
            Assert.Equal(expected, action.GetResult(1.08500, closePrice, 5));
        }
    }
}
