/*
 * Subscribes to ConnectionStartEvent in its constructor and, for each publication, calls Connect
 * on the shared ProxyClient, logging success or failure. Connect errors are caught and only
 * logged, so the publisher never sees them and the next publication simply tries again.
 */
using System;
using Client.Core.Prism;
using Microsoft.Practices.Prism.Events;
using NLog;
using TradePlugin.Proxy;

namespace Client.Core.EventStateMachines
{
    /// <summary>
    /// Connects the ProxyClient again whenever a ConnectionStartEvent is published.
    /// </summary>
    public class ConnectionStateMachine
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(ConnectionStateMachine));

        private readonly ProxyClient _proxyClient;

        public ConnectionStateMachine(IEventAggregator eventAggregator, ProxyClient proxyClient)
        {
            _proxyClient = proxyClient;
            eventAggregator.GetEvent<ConnectionStartEvent>().Subscribe(OnConnectionStart);
        }

        private void OnConnectionStart(object payload)
        {
            Logger.Info("Connecting to the server again");
            try
            {
                _proxyClient.Connect();
                Logger.Info("Connected");
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to connect");
            }
        }
    }
}
