using System;

namespace Shared.Public
{
    public enum TradeAction
    {
        Buy,
        Sell
    }

    /// <summary>
    /// Forex side of a trade; Buy is traded at Ask and Sell at Bid.
    /// </summary>
    public enum ForexAction
    {
        Buy,
        Sell
    }

    /// <summary>
    /// Which pair of actions the two action buttons offer.
    /// </summary>
    public enum TradeActionType
    {
        BuySell
    }

    /// <summary>
    /// A binary-option trade as the server reports it. CloseTime stays null while the trade is open.
    /// </summary>
    public class Trade
    {
        public long Ticket { get; set; }

        public string Symbol { get; set; }

        public TradeAction Action { get; set; }

        public decimal Amount { get; set; }

        public decimal Payout { get; set; }

        public decimal OpenPrice { get; set; }

        public decimal ClosePrice { get; set; }

        public DateTimeOffset OpenTime { get; set; }

        public DateTimeOffset ExpirationTime { get; set; }

        public DateTimeOffset? CloseTime { get; set; }

        /// <summary>
        /// The gain, or the loss as a negative number, once the trade is closed.
        /// </summary>
        public decimal Profit { get; set; }

        public int Digits { get; set; }
    }
}
