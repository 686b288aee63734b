/*
 * Chains binary-option trades: Start sends the first request through NewOrderModel, OnBoCallback
 * records the ticket the server returns for the current request's Guid, and OnTradesUpdated waits
 * for that ticket's trade to close, counts it, then sends a follow-up request or ends the run. One
 * lock guards the run state (parameters, start time, trade count, current request, ticket and
 * answered flag); sending and raising StatusChanged or MessageRequest happen outside it. End is
 * the single exit. It does nothing when no run is active and clears Request, so a late Send or
 * callback for the old request is ignored.
 */
using System;
using System.Linq;
using Client.GUI.Base.Data;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Properties;
using NLog;
using Shared.Public;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Models
{
    public interface IAutoTradeModelBase
    {
        ProxyClient ProxyClient { get; }

        event EventHandler<MessageEventArgs> MessageRequest;

        /// <summary>
        /// Raised on every change of IsRunning, Request or Ticket.
        /// </summary>
        event Action StatusChanged;

        bool IsRunning { get; }

        /// <summary>
        /// The request of the current trade of the run.
        /// </summary>
        BoRequest Request { get; }

        /// <summary>
        /// The ticket of the current trade, 0 until the server has answered.
        /// </summary>
        long Ticket { get; }

        void Start(BoRequest request, double stopLoss, double takeProfit);

        void Stop();
    }

    /// <summary>
    /// Runs trades one after another on the client: each next one goes out when the last one
    /// has closed, until a bound of the run is reached, a trade fails or the user stops.
    /// </summary>
    public class AutoTradeModel : IAutoTradeModelBase
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(AutoTradeModel));

        private readonly object _lock = new object();

        private readonly NewOrderModel _newOrderModel;

        private AutoRequestParams _parameters;

        /// <summary>
        /// Stays default when no server time was known at Start; the ServerTimeUpdated handler then
        /// fills it from the first time received, and until then the time bound is not checked.
        /// </summary>
        private DateTime _startTime;

        private int _tradesDone;

        /// <summary>
        /// Set when the server's answer for the current request arrives; Send uses it to tell
        /// whether a request got no answer.
        /// </summary>
        private bool _answered;

        public AutoTradeModel(ProxyClient proxyClient, NewOrderModel newOrderModel)
        {
            ProxyClient = proxyClient;
            _newOrderModel = newOrderModel;
            _newOrderModel.BoCallback += OnBoCallback;
            proxyClient.TradesUpdated += OnTradesUpdated;
            proxyClient.ServerTimeUpdated += time =>
            {
                lock (_lock)
                {
                    if (IsRunning && _startTime == default(DateTime))
                    {
                        _startTime = time;
                    }
                }
            };
        }

        public event EventHandler<MessageEventArgs> MessageRequest = (s, e) => { };

        public event Action StatusChanged = () => { };

        public ProxyClient ProxyClient { get; }

        public bool IsRunning { get; private set; }

        public BoRequest Request { get; private set; }

        public long Ticket { get; private set; }

        public void Start(BoRequest request, double stopLoss, double takeProfit)
        {
            // Time and NumberOfTrades stay zero, so only the balance bounds apply, and Type stays
            // Same, so every trade repeats the first one's action.
            Start(request, new AutoRequestParams { InitialBalance = ProxyClient.Balance, StopLoss = stopLoss, TakeProfit = takeProfit });
        }

        /// <summary>
        /// Sends the request as the first trade of a run bounded by the parameters.
        /// </summary>
        public void Start(BoRequest request, AutoRequestParams parameters)
        {
            bool started;
            lock (_lock)
            {
                // A second Start during a run changes nothing and only shows a message.
                started = !IsRunning;
                if (started)
                {
                    _parameters = parameters;
                    _startTime = ProxyClient.ServerTime;
                    _tradesDone = 0;
                    IsRunning = true;
                    // Prepare runs before the lock is released, so Send, which checks that Request
                    // is still this one, finds it current.
                    Prepare(request);
                }
            }

            if (!started)
            {
                MessageRequest(this, new MessageEventArgs(Translations.AutoTrading, Translations.AutoAlreadyRunning));
                return;
            }

            Logger.Info("Automatic run started: TP {0}, SL {1}, {2} min, {3} trades, {4}", parameters.TakeProfit, parameters.StopLoss, parameters.Time, parameters.NumberOfTrades, parameters.Type);
            Send(request);
        }

        public void Stop()
        {
            int done;
            lock (_lock)
            {
                done = _tradesDone;
            }

            // End does nothing when no run is active, so a Stop after the run has ended shows no
            // message.
            End(string.Format(Translations.AutoStopped, done));
        }

        /// <summary>
        /// Makes the request the current one, with no ticket yet. Call under the lock.
        /// </summary>
        private void Prepare(BoRequest request)
        {
            Request = request;
            Ticket = 0;
            _answered = false;
        }

        private void Send(BoRequest request)
        {
            lock (_lock)
            {
                // Stopped meanwhile.
                if (Request != request)
                {
                    return;
                }
            }

            StatusChanged();
            _newOrderModel.SendRequest(request);
            bool unanswered;
            lock (_lock)
            {
                // If no answer for this request has arrived by the time SendRequest returns, and
                // the run is still on it, the run ends as failed.
                unanswered = IsRunning && Request == request && !_answered;
            }

            // NewOrderModel has already reported why the request could not be sent.
            if (unanswered)
            {
                End(string.Format(Translations.AutoTradeFailed, Translations.UnableOpen));
            }
        }

        private void OnBoCallback(BoRequest request, BoRequestCallback callback)
        {
            lock (_lock)
            {
                // Answers are matched by Guid, so callbacks for manual trades or for an earlier
                // request are ignored.
                if (!IsRunning || Request == null || callback.Guid != Request.Guid)
                {
                    return;
                }

                _answered = true;
                Ticket = callback.IsError ? 0 : callback.Ticket;
            }

            if (callback.IsError)
            {
                End(string.Format(Translations.AutoTradeFailed, callback.Error.ToStringLocalized()));
                return;
            }

            StatusChanged();
            // The trade may have closed before its ticket came back.
            OnTradesUpdated(ProxyClient.Trades);
        }

        private void OnTradesUpdated(Trade[] trades)
        {
            BoRequest next = null;
            string reason;
            lock (_lock)
            {
                // Only the trade with the current ticket counts, and only once it has a close
                // time; with no ticket yet, nothing can match.
                var closed = IsRunning && Ticket != 0
                    ? trades.FirstOrDefault(t => t.Ticket == Ticket && t.CloseTime.HasValue)
                    : null;
                if (closed == null)
                {
                    return;
                }

                // Cleared before anything is sent, so this trade is never counted again.
                Ticket = 0;
                _tradesDone++;
                // Bounds are checked after the count is raised, so with NumberOfTrades 3 the third
                // closed trade ends the run.
                reason = GetEndReason(closed.CloseTime.Value.DateTime);
                if (reason == null)
                {
                    // With Opposite, a closed Buy is followed by a Sell and a Sell by a Buy;
                    // amount, symbol, interval, payout and slippage are copied.
                    var action = _parameters.Type == AutoSelectionEnum.Same
                        ? Request.Action
                        : Request.Action == TradeAction.Buy ? TradeAction.Sell : TradeAction.Buy;
                    next = BoRequest.Create(action, Request.Amount, Request.Symbol, Request.Interval, Request.Payout, Request.Slippage, true);
                    // Making next current under the lock means a Stop that comes before Send
                    // clears it, and Send then drops it.
                    Prepare(next);
                }
            }

            if (next != null)
            {
                Send(next);
            }
            else
            {
                End(reason);
            }
        }

        /// <summary>
        /// Why the run ends now that a trade has closed, or null to go on. Call under the lock.
        /// </summary>
        private string GetEndReason(DateTime closeTime)
        {
            var balance = ProxyClient.Balance;
            // Checks go take profit, stop loss, time, count; the first one met gives the reason. A
            // zero TakeProfit sets no bound, but StopLoss always applies: with StopLoss 900, a
            // balance of 900 ends the run.
            if (_parameters.TakeProfit > 0 && balance >= _parameters.TakeProfit)
            {
                return string.Format(Translations.AutoTakeProfitReached, balance);
            }

            if (balance <= _parameters.StopLoss)
            {
                return string.Format(Translations.AutoStopLossReached, balance);
            }

            // The later of the close time and the server clock is used. With Time 10 and a start
            // at 12:00:00, a trade closing at 12:10:05 ends the run; one closing at 12:09:59 lets
            // it go on.
            var now = closeTime > ProxyClient.ServerTime ? closeTime : ProxyClient.ServerTime;
            if (_parameters.Time > 0 && _startTime != default(DateTime) && now - _startTime >= TimeSpan.FromMinutes(_parameters.Time))
            {
                return string.Format(Translations.AutoTimeElapsed, _parameters.Time);
            }

            if (_parameters.NumberOfTrades > 0 && _tradesDone >= _parameters.NumberOfTrades)
            {
                return string.Format(Translations.AutoTradesDone, _tradesDone);
            }

            return null;
        }

        private void End(string reason)
        {
            lock (_lock)
            {
                if (!IsRunning)
                {
                    return;
                }

                // Request and Ticket are cleared together with IsRunning, so pending Sends,
                // callbacks and trade updates for the old run find nothing to act on.
                IsRunning = false;
                Request = null;
                Ticket = 0;
            }

            Logger.Info("Automatic run ended: " + reason);
            // Events are raised after the lock is released, so handlers do not run while it is
            // held.
            StatusChanged();
            MessageRequest(this, new MessageEventArgs(Translations.AutoTrading, reason));
        }
    }
}
