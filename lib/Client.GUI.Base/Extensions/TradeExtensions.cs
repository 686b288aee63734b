using System;
using Client.GUI.Base.Properties;
using Shared.Public;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Extensions
{
    /// <summary>
    /// Outcome of a closed binary-option trade.
    /// </summary>
    public enum TradeResult
    {
        Win,
        Loss,
        Draw
    }

    /// <summary>
    /// Texts and outcomes of trades. Touches no WPF type.
    /// </summary>
    public static class TradeExtensions
    {
        /// <summary>
        /// For example "Buy EURUSD 100, 1 min, payout 80%".
        /// </summary>
        public static string ToStringLocalized(this BoRequest request)
        {
            return string.Format(
                Translations.BoRequestText,
                request.Action.ToStringLocalized(),
                request.Symbol,
                request.Amount.ToString("0.##"),
                TimeSpan.FromSeconds(request.Interval).ToStringExt(),
                request.Payout.ToString("0.##"));
        }

        /// <summary>
        /// For example "Buy EURUSD 0.5 lots at 1.1, SL 0.001, TP 0.002".
        /// </summary>
        public static string ToStringLocalized(this FxRequest request)
        {
            return string.Format(
                Translations.FxRequestText,
                request.Action.ToStringLocalized(),
                request.Symbol,
                request.Amount.ToString("0.##"),
                request.Price.ToString("0.#####"),
                request.StopLoss.ToString("0.#####"),
                request.TakeProfit.ToString("0.#####"));
        }

        public static string ToStringLocalized(this RetCodes code)
        {
            return Localize("RetCode_" + code, code.ToString());
        }

        public static string ToStringLocalized(this TradeAction action)
        {
            return Localize(action.ToString(), action.ToString());
        }

        public static string ToStringLocalized(this TradeResult result)
        {
            return Localize(result.ToString(), result.ToString());
        }

        /// <summary>
        /// The actions of the two buttons: Item1 for the first (up) one, Item2 for the second.
        /// </summary>
        public static Tuple<TradeAction, TradeAction> GetActions(this TradeActionType type)
        {
            switch (type)
            {
                case TradeActionType.BuySell:
                    return Tuple.Create(TradeAction.Buy, TradeAction.Sell);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Compares the prices rounded to the symbol's digits: Buy wins when the price rose, Sell
        /// when it fell, and an unchanged price is a draw.
        /// </summary>
        public static TradeResult GetResult(this TradeAction action, double openPrice, double closePrice, int digits)
        {
            var change = Math.Round(closePrice, digits).CompareTo(Math.Round(openPrice, digits));
            if (change == 0)
            {
                return TradeResult.Draw;
            }

            var rose = change > 0;
            return rose == (action == TradeAction.Buy) ? TradeResult.Win : TradeResult.Loss;
        }

        private static string Localize(string key, string fallback)
        {
            return Translations.ResourceManager.GetString(key, Translations.Culture) ?? fallback;
        }
    }
}
