using System;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Models
{
    /// <summary>
    /// What the forex form follows: quotes and the free margin.
    /// </summary>
    public class ForexTradeModel
    {
        public ForexTradeModel(ProxyClient proxyClient)
        {
            proxyClient.QuoteUpdated += quote => QuotesUpdated(quote);
            proxyClient.FreeMarginUpdated += margin => FreeMarginUpdated(margin);
        }

        public event Action<BoQuote> QuotesUpdated = q => { };

        public event Action<double> FreeMarginUpdated = m => { };
    }
}
