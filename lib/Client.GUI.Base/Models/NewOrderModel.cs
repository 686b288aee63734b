/*
 * Wraps ProxyClient.Send for binary-option and forex requests. Each request is logged and sent
 * synchronously, and the returned callback is raised with the request through BoCallback or
 * FxCallback. If sending throws, the error is logged, MessageRequest carries the exception text
 * under a localized title, and neither callback event fires. The events start with empty handlers,
 * so raising them needs no null check.
 */
using System;
using Client.GUI.Base.Data;
using Client.GUI.Base.Properties;
using NLog;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Models
{
    /// <summary>
    /// Sends orders to the server and reports its answers.
    /// </summary>
    public class NewOrderModel
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(NewOrderModel));

        private readonly ProxyClient _proxyClient;

        public NewOrderModel(ProxyClient proxyClient)
        {
            _proxyClient = proxyClient;
        }

        public event Action<BoRequest, BoRequestCallback> BoCallback = (r, c) => { };

        public event Action<FxRequest, BoRequestCallback> FxCallback = (r, c) => { };

        /// <summary>
        /// Raised when a request could not be sent at all; no callback follows then.
        /// </summary>
        public event EventHandler<MessageEventArgs> MessageRequest = (s, e) => { };

        public void SendRequest(BoRequest request)
        {
            var callback = Send(request, () => _proxyClient.Send(request));
            if (callback != null)
            {
                BoCallback(request, callback);
            }
        }

        public void SendRequest(FxRequest request)
        {
            var callback = Send(request, () => _proxyClient.Send(request));
            if (callback != null)
            {
                FxCallback(request, callback);
            }
        }

        /// <summary>
        /// Shared by both request types. A null result means the send failed, and the caller then
        /// raises nothing.
        /// </summary>
        private BoRequestCallback Send(object request, Func<BoRequestCallback> send)
        {
            try
            {
                Logger.Info("Sending " + request);
                var callback = send();
                // A null callback from the proxy throws here, lands in the catch and is reported
                // like a failed send.
                Logger.Info("Answer to {0}: ticket {1}, {2} {3}", request, callback.Ticket, callback.Error, callback.Message);
                return callback;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to send " + request);
                // The exception's own message goes to the user; the full exception is only in the
                // log.
                MessageRequest(this, new MessageEventArgs(Translations.UnableOpen, e.Message));
                return null;
            }
        }
    }
}
