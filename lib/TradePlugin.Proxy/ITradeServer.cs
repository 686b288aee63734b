using System;
using System.Collections.Generic;
using Shared.Public;
using TradePlugin.Proxy.Data;

namespace TradePlugin.Proxy
{
    /// <summary>
    /// The trading server as ProxyClient reaches it. Connect makes the server send its whole
    /// state through the events; later changes follow through the same events.
    /// </summary>
    public interface ITradeServer
    {
        event Action<AccountInfo> AccountReceived;

        /// <summary>
        /// Balance, then free margin.
        /// </summary>
        event Action<double, double> BalanceReceived;

        event Action<SymbolConfiguration[]> BoConfigurationReceived;

        event Action<AmountInfo[]> FxConfigurationReceived;

        event Action<IDictionary<string, string>> TranslationsReceived;

        event Action<Trade[]> TradesReceived;

        event Action<BoQuote> QuoteReceived;

        event Action<DateTime> ServerTimeReceived;

        void Connect();

        BoRequestCallback Send(BoRequest request);

        BoRequestCallback Send(FxRequest request);
    }
}
