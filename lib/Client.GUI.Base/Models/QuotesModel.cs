/*
 * Keeps the latest bid per symbol from ProxyClient quote updates and passes each quote on through
 * QuotesUpdated.
 */
using System;
using System.Collections.Concurrent;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Models
{
    public class QuotesModel
    {
        /// <summary>
        /// A concurrent dictionary lets the quote handler write while GetCurrentPrice reads; each
        /// new quote replaces its symbol's bid.
        /// </summary>
        private readonly ConcurrentDictionary<string, decimal> _bids = new ConcurrentDictionary<string, decimal>();

        public QuotesModel(ProxyClient proxyClient)
        {
            proxyClient.QuoteUpdated += quote =>
            {
                _bids[quote.Symbol] = quote.Bid;
                QuotesUpdated(quote);
            };
        }

        public event Action<BoQuote> QuotesUpdated = q => { };

        /// <summary>
        /// The last bid seen for the symbol, or 0 before any.
        /// </summary>
        public decimal GetCurrentPrice(string symbol)
        {
            decimal bid;
            // The symbol is checked for null first because the dictionary throws on a null key.
            return symbol != null && _bids.TryGetValue(symbol, out bid) ? bid : 0;
        }
    }
}
