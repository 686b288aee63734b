using System;
using Shared.Public;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;
using TradeServer;
using Xunit;

namespace TradeEA.Tests
{
    /// <summary>
    /// The trading server's stand-in, reached as the client reaches it: through ProxyClient.
    /// </summary>
    public class TradeServerTests
    {
        private readonly TradeServerStub _server;
        private readonly ProxyClient _client;
        private DateTimeOffset _now = new DateTimeOffset(2024, 3, 1, 12, 0, 0, TimeSpan.Zero);

        public TradeServerTests()
        {
            _server = new TradeServerStub(() => _now);
            _client = new ProxyClient(_server);
        }

        [Theory]
        [InlineData("XAUUSD", 60, 100, 80, RetCodes.InvalidData)]
        [InlineData("EURUSD", 90, 100, 80, RetCodes.InvalidData)]
        [InlineData("EURUSD", 60, 0, 80, RetCodes.InvalidData)]
        [InlineData("EURUSD", 60, 10001, 80, RetCodes.InvalidData)]
        [InlineData("EURUSD", 60, 100, 70, RetCodes.Requote)]
        public void RefusesABadBoRequestAndKeepsTheMoney(string symbol, int interval, int amount, int payout, RetCodes code)
        {
            _client.Connect();
            var request = BoRequest.Create(TradeAction.Buy, amount, symbol, interval, payout, 0, false);

            var answer = _client.Send(request);

            Assert.Equal(code, answer.Error);
            Assert.Equal(request.Guid, answer.Guid);
            Assert.Equal(10000, _client.Balance);
            Assert.Empty(_client.Trades);
        }

        [Theory]
        [InlineData(TradeAction.Buy, 1.086, 10080, 80)]
        [InlineData(TradeAction.Sell, 1.086, 9900, -100)]
        [InlineData(TradeAction.Buy, 1.085, 10000, 0)]
        public void SettlesATradeAtExpiry(TradeAction action, double closeBid, double balance, int profit)
        {
            _client.Connect();
            _server.SetPrice("EURUSD", 1.08500m);
            var answer = _client.Send(BoRequest.Create(action, 100, "EURUSD", 60, 80, 0, false));
            Assert.Equal(9900, _client.Balance);

            _now = _now.AddSeconds(59);
            _server.Tick();
            Assert.Null(Assert.Single(_client.Trades).CloseTime);

            _now = _now.AddSeconds(1);
            _server.SetPrice("EURUSD", (decimal)closeBid);
            _server.Tick();

            var trade = Assert.Single(_client.Trades);
            Assert.Equal(answer.Ticket, trade.Ticket);
            Assert.Equal(_now, trade.CloseTime);
            Assert.Equal(profit, trade.Profit);
            Assert.Equal(balance, _client.Balance);
        }

        [Fact]
        public void HoldsFxMarginAndRefusesWhatExceedsTheFreeMargin()
        {
            _client.Connect();

            var first = _client.Send(FxRequest.Create(TradeAction.Buy, 6m, "EURUSD", 0, 0, 0));
            var second = _client.Send(FxRequest.Create(TradeAction.Sell, 6m, "EURUSD", 0, 0, 0));

            Assert.False(first.IsError);
            Assert.Equal(RetCodes.InvalidData, second.Error);
            Assert.Equal(4000, _client.FreeMargin);
            Assert.Equal(10000, _client.Balance);
        }

        [Fact]
        public void AnswersNoConnectionBeforeConnect()
        {
            var answer = _client.Send(BoRequest.Create(TradeAction.Buy, 100, "EURUSD", 60, 80, 0, false));

            Assert.Equal(RetCodes.NoConnection, answer.Error);
        }
    }
}
