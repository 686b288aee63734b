using System;
using System.Collections.Generic;
using Shared.Public;
using TradePlugin.Proxy.Data;

namespace TradePlugin.Proxy
{
    /// <summary>
    /// The client's one connection to the trading server: it keeps what the server last sent,
    /// raises an event for each kind, and sends requests.
    /// </summary>
    public class ProxyClient
    {
        private readonly ITradeServer _server;

        /// <summary>
        /// Set once the first Connect returns. Before that, Send answers NoConnection without
        /// calling the server.
        /// </summary>
        private bool _isConnected;

        public ProxyClient(ITradeServer server)
        {
            _server = server;
            // Only the AccountInfo inside the shared ClientInfo is replaced. No event is raised
            // for it.
            _server.AccountReceived += account => ClientInfo.AccountInfo = account;
            _server.BalanceReceived += (balance, freeMargin) =>
            {
                // Balance is kept. Free margin is only passed on.
                Balance = balance;
                BalanceUpdated(balance);
                FreeMarginUpdated(freeMargin);
            };
            _server.BoConfigurationReceived += symbols =>
            {
                // Each configuration replaces the previous array whole, which storages that return
                // it rely on.
                BoSymbols = symbols;
                BoConfigurationUpdated();
            };
            _server.FxConfigurationReceived += symbols =>
            {
                FxSymbols = symbols;
                FxConfigurationUpdated();
            };
            _server.TranslationsReceived += translations =>
            {
                SymbolsTranslation = translations;
                TranslationsUpdated();
            };
            _server.TradesReceived += trades =>
            {
                Trades = trades;
                TradesUpdated(trades);
            };
            // Quotes are not kept here; QuotesModel keeps the last bid.
            _server.QuoteReceived += quote => QuoteUpdated(quote);
            _server.ServerTimeReceived += time =>
            {
                ServerTime = time;
                ServerTimeUpdated(time);
            };
        }

        /// <summary>
        /// The empty default handlers let events be raised without a null check.
        /// </summary>
        public event Action<double> BalanceUpdated = b => { };

        public event Action<double> FreeMarginUpdated = m => { };

        public event Action BoConfigurationUpdated = () => { };

        public event Action FxConfigurationUpdated = () => { };

        public event Action TranslationsUpdated = () => { };

        public event Action<Trade[]> TradesUpdated = t => { };

        public event Action<BoQuote> QuoteUpdated = q => { };

        public event Action<DateTime> ServerTimeUpdated = t => { };

        /// <summary>
        /// This instance is never replaced. It starts with an empty AccountInfo, so readers don't
        /// hit null before the server sends one.
        /// </summary>
        public ClientInfo ClientInfo { get; } = new ClientInfo { AccountInfo = new AccountInfo() };

        public double Balance { get; private set; }

        /// <summary>
        /// Empty rather than null until the server sends data.
        /// </summary>
        public SymbolConfiguration[] BoSymbols { get; private set; } = new SymbolConfiguration[0];

        public AmountInfo[] FxSymbols { get; private set; } = new AmountInfo[0];

        public IDictionary<string, string> SymbolsTranslation { get; private set; } = new Dictionary<string, string>();

        public Trade[] Trades { get; private set; } = new Trade[0];

        public DateTime ServerTime { get; private set; }

        /// <summary>
        /// Connects, or connects again after a loss: the server sends its whole state anew.
        /// </summary>
        public void Connect()
        {
            // If the server's Connect throws, the flag is left as it was and the exception reaches
            // the caller.
            _server.Connect();
            _isConnected = true;
        }

        public BoRequestCallback Send(BoRequest request)
        {
            // The error answer carries the request's Guid, so it pairs like a server answer.
            return _isConnected ? _server.Send(request) : BoRequestCallback.CreateError(request.Guid, RetCodes.NoConnection, "Not connected");
        }

        public BoRequestCallback Send(FxRequest request)
        {
            return _isConnected ? _server.Send(request) : BoRequestCallback.CreateError(request.Guid, RetCodes.NoConnection, "Not connected");
        }
    }
}
