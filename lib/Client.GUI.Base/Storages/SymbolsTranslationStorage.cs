/*
 * Gives access to the ProxyClient's map from symbols to the names shown for them, and relays its
 * translation notice as ConfigurationUpdated.
 */
using System;
using System.Collections.Generic;
using TradePlugin.Proxy;

namespace Client.GUI.Base.Storages
{
    public interface ISymbolsTranslationStorage
    {
        /// <summary>
        /// Names shown for symbols, by symbol.
        /// </summary>
        IDictionary<string, string> SymbolsDictionary { get; }

        event Action ConfigurationUpdated;
    }

    public class SymbolsTranslationStorage : ISymbolsTranslationStorage
    {
        private readonly ProxyClient _proxyClient;

        public SymbolsTranslationStorage(ProxyClient proxyClient)
        {
            _proxyClient = proxyClient;
            proxyClient.TranslationsUpdated += () => ConfigurationUpdated();
        }

        public event Action ConfigurationUpdated = () => { };

        public IDictionary<string, string> SymbolsDictionary
        {
            // Read from the proxy on every access rather than kept here, so a read after
            // ConfigurationUpdated sees the new map.
            get { return _proxyClient.SymbolsTranslation; }
        }
    }
}
