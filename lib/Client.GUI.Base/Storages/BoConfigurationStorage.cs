/*
 * Exposes the ProxyClient's client info and binary-option symbol list and forwards its
 * configuration notice as ConfigurationUpdated. Nothing is cached: each call reads the proxy's
 * current values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Storages
{
    public interface IBoConfigurationStorage
    {
        ClientInfo ClientInfo { get; }

        /// <summary>
        /// All binary-option symbols, or only those allowed in automatic runs.
        /// </summary>
        IEnumerable<SymbolConfiguration> GetBoSymbols(bool isAuto);

        event Action ConfigurationUpdated;
    }

    public class BoConfigurationStorage : IBoConfigurationStorage
    {
        private readonly ProxyClient _proxyClient;

        public BoConfigurationStorage(ProxyClient proxyClient)
        {
            _proxyClient = proxyClient;
            // The lambda reads the field at raise time, so a handler added to ConfigurationUpdated
            // later is still reached.
            proxyClient.BoConfigurationUpdated += () => ConfigurationUpdated();
        }

        public event Action ConfigurationUpdated = () => { };

        public ClientInfo ClientInfo
        {
            get { return _proxyClient.ClientInfo; }
        }

        public IEnumerable<SymbolConfiguration> GetBoSymbols(bool isAuto)
        {
            // With isAuto false every symbol passes; with true, only those with IsAutoAllowed set.
            // ToList returns a snapshot, so later changes in the proxy don't alter a list already
            // handed out.
            return _proxyClient.BoSymbols.Where(s => !isAuto || s.IsAutoAllowed).ToList();
        }
    }
}
