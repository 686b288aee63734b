/*
 * Passes through the ProxyClient's forex symbol list and relays its forex configuration notice as
 * ConfigurationUpdated.
 */
using System;
using System.Collections.Generic;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Storages
{
    public interface IFxConfigurationStorage
    {
        IEnumerable<AmountInfo> GetFxSymbols();

        event Action ConfigurationUpdated;
    }

    public class FxConfigurationStorage : IFxConfigurationStorage
    {
        private readonly ProxyClient _proxyClient;

        public FxConfigurationStorage(ProxyClient proxyClient)
        {
            _proxyClient = proxyClient;
            proxyClient.FxConfigurationUpdated += () => ConfigurationUpdated();
        }

        public event Action ConfigurationUpdated = () => { };

        public IEnumerable<AmountInfo> GetFxSymbols()
        {
            // Read from the proxy on each call, so after ConfigurationUpdated a subscriber calls
            // this again to get the new list.
            return _proxyClient.FxSymbols;
        }
    }
}
