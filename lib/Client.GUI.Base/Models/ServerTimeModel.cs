/*
 * Relays each server time that ProxyClient reports through ServerTimeUpdated; no time is stored
 * here.
 */
using System;
using TradePlugin.Proxy;

namespace Client.GUI.Base.Models
{
    public class ServerTimeModel
    {
        public ServerTimeModel(ProxyClient proxyClient)
        {
            proxyClient.ServerTimeUpdated += time => ServerTimeUpdated(time);
        }

        public event Action<DateTime> ServerTimeUpdated = t => { };
    }
}
