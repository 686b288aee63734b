using System;
using Shared.Public;

namespace TradePlugin.Proxy.Data
{
    /// <summary>
    /// A binary-option order. Interval is the trade's length in seconds; Payout the percent offered.
    /// </summary>
    public class BoRequest
    {
        /// <summary>
        /// New for each Create. The server's answer carries it back.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Local time. This is the only property with a public setter.
        /// </summary>
        public DateTime Created { get; set; }

        public TradeAction Action { get; private set; }

        public decimal Amount { get; private set; }

        public string Symbol { get; private set; }

        public int Interval { get; private set; }

        public decimal Payout { get; private set; }

        public int Slippage { get; private set; }

        public bool IsAutomatic { get; private set; }

        /// <summary>
        /// Values are stored as given; no range is checked here.
        /// </summary>
        public static BoRequest Create(TradeAction action, decimal amount, string symbol, int interval, decimal payout, int slippage, bool isAutomatic)
        {
            return new BoRequest
            {
                Guid = Guid.NewGuid(),
                Created = DateTime.Now,
                Action = action,
                Amount = amount,
                Symbol = symbol,
                Interval = interval,
                Payout = payout,
                Slippage = slippage,
                IsAutomatic = isAutomatic
            };
        }

        public override string ToString()
        {
            // This text is what NewOrderModel logs for the request.
            return $"{Guid} {Action} {Amount} {Symbol} {Interval}s payout {Payout}% slippage {Slippage}{(IsAutomatic ? " auto" : "")}";
        }
    }

    /// <summary>
    /// A forex order: Amount is in lots, StopLoss and TakeProfit are price distances.
    /// </summary>
    public class FxRequest
    {
        public Guid Guid { get; private set; }

        public DateTime Created { get; set; }

        public TradeAction Action { get; private set; }

        public decimal Amount { get; private set; }

        public string Symbol { get; private set; }

        public decimal Price { get; private set; }

        public decimal StopLoss { get; private set; }

        public decimal TakeProfit { get; private set; }

        /// <summary>
        /// The lots argument is stored in Amount.
        /// </summary>
        public static FxRequest Create(TradeAction action, decimal lots, string symbol, decimal price, decimal stopLoss, decimal takeProfit)
        {
            return new FxRequest
            {
                Guid = Guid.NewGuid(),
                Created = DateTime.Now,
                Action = action,
                Amount = lots,
                Symbol = symbol,
                Price = price,
                StopLoss = stopLoss,
                TakeProfit = takeProfit
            };
        }

        public override string ToString()
        {
            return $"{Guid} {Action} {Amount} lots {Symbol} at {Price} SL {StopLoss} TP {TakeProfit}";
        }
    }

    /// <summary>
    /// Ok must stay first: it is 0, so a default RetCodes and a callback from Create both mean
    /// success.
    /// </summary>
    public enum RetCodes
    {
        Ok,
        InvalidData,
        TradeNotAllowed,
        Requote,
        NoConnection,
        MT5_RetCode_TRADE_DISABLED,
        MT5_RetCode_INVALID
    }

    /// <summary>
    /// The server's answer to a request, paired with it by Guid: a ticket, or an error code.
    /// </summary>
    public class BoRequestCallback
    {
        public Guid Guid { get; private set; }

        public long Ticket { get; private set; }

        public RetCodes Error { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Every code other than Ok counts as an error.
        /// </summary>
        public bool IsError
        {
            get { return Error != RetCodes.Ok; }
        }

        public static BoRequestCallback Create(Guid guid, long ticket)
        {
            // Error stays Ok and Message stays null.
            return new BoRequestCallback { Guid = guid, Ticket = ticket };
        }

        public static BoRequestCallback CreateError(Guid guid, RetCodes code, string message)
        {
            // Ticket stays 0 on an error.
            return new BoRequestCallback { Guid = guid, Error = code, Message = message };
        }
    }
}
