using System;
using Shared.Public;
using TradePlugin.Proxy;

namespace Client.GUI.Base.Models
{
    /// <summary>
    /// The trades the server reports, and how far the server clock is ahead of the local one.
    /// </summary>
    public class OrdersModel
    {
        public OrdersModel(ProxyClient proxyClient)
        {
            Trades = proxyClient.Trades;
            proxyClient.TradesUpdated += trades =>
            {
                Trades = trades;
                TradesUpdated(trades);
            };
            proxyClient.ServerTimeUpdated += time => TimeOffset = time - DateTime.Now;
            if (proxyClient.ServerTime != default(DateTime))
            {
                TimeOffset = proxyClient.ServerTime - DateTime.Now;
            }
        }

        public event Action<Trade[]> TradesUpdated = t => { };

        public Trade[] Trades { get; private set; }

        /// <summary>
        /// Server time minus local time, as of the last server time received.
        /// </summary>
        public TimeSpan TimeOffset { get; private set; }
    }
}
