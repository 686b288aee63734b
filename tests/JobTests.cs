using System.Linq;
using Client.GUI.Base.Models;
using Shared.Public;
using TradeEA.Client.ViewModels;
using TradePlugin.Proxy;
using Xunit;

namespace TradeEA.Tests
{
    public class JobTests
    {
        [Fact]
        public void ManualTrade()
        {
            using (var program = new Program())
            {
                var form = program.Get<NewOrderViewModel>().Base;
                var orders = program.Get<OrdersViewModel>();
                form.SelectedSymbol = form.Symbols.Single(s => s.Configuration.Name == "EURUSD");
                form.SelectedInterval = form.SelectedSymbol.Configuration.IntervalPayouts[0];
                form.SelectedAmount = 100;
                Assert.Equal(80m, form.Profit);

                form.Command.Execute(TradeAction.Buy);

                Program.WaitFor(() => orders.Trades.Count == 1);
                Assert.Equal(9900, program.Get<ProxyClient>().Balance);
                Assert.Equal("80 (80%)", orders.Trades[0].ProfitDescription);
            }
        }
    }
}
