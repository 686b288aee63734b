using System.Collections.Generic;

namespace TradePlugin.Proxy.Data
{
    public class AccountInfo
    {
        public string Server { get; set; }

        public string Currency { get; set; }
    }

    public class ClientInfo
    {
        public AccountInfo AccountInfo { get; set; }
    }

    public class PayoutInfo
    {
        /// <summary>
        /// Percent of the amount won on top of the stake.
        /// </summary>
        public decimal WinPayout { get; set; }
    }

    public class IntervalPayout
    {
        /// <summary>
        /// Length of the trade in seconds.
        /// </summary>
        public int Interval { get; set; }

        public PayoutInfo PayoutInfo { get; set; }

        public override string ToString()
        {
            return $"{Interval}s";
        }
    }

    /// <summary>
    /// A binary-option symbol with the periods and payouts offered for it.
    /// </summary>
    public class SymbolConfiguration
    {
        public string Name { get; set; }

        public List<IntervalPayout> IntervalPayouts { get; set; }

        /// <summary>
        /// Range and step of the amount that may be staked.
        /// </summary>
        public AmountInfo Amount { get; set; }

        public bool IsAutoAllowed { get; set; }
    }

    /// <summary>
    /// A forex symbol: its currencies, its digits and the lots that may be traded.
    /// </summary>
    public class AmountInfo
    {
        public string Symbol { get; set; }

        public int Digits { get; set; }

        public string CurrencyMargin { get; set; }

        public string CurrencyProfit { get; set; }

        public decimal Min { get; set; }

        public decimal Max { get; set; }

        public decimal Step { get; set; }

        public override string ToString()
        {
            return Symbol;
        }
    }

    public class BoQuote
    {
        public string Symbol { get; set; }

        public decimal Bid { get; set; }

        public decimal Ask { get; set; }

        /// <summary>
        /// Margin that one lot takes; zero where the symbol cannot be traded as forex.
        /// </summary>
        public decimal MarginRequired { get; set; }

        /// <summary>
        /// Money that one lot gains or loses when the price moves by one unit.
        /// </summary>
        public decimal DeltaPerLot { get; set; }
    }

    /// <summary>
    /// How each next trade of an automatic run picks its direction from the last one.
    /// </summary>
    public enum AutoSelectionEnum
    {
        Same,
        Opposite
    }

    /// <summary>
    /// Bounds of an automatic run: TakeProfit and StopLoss are balances, Time is in minutes, and
    /// a zero Time or NumberOfTrades sets no bound.
    /// </summary>
    public class AutoRequestParams
    {
        public double Profit { get; set; }

        public double InitialBalance { get; set; }

        public double TakeProfit { get; set; }

        public double StopLoss { get; set; }

        public int Time { get; set; }

        public int NumberOfTrades { get; set; }

        public AutoSelectionEnum Type { get; set; }
    }
}
