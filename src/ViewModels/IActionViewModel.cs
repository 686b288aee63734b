/*
 * Declares what a trade-entry view must bind to: a symbol list and the chosen symbol, action type,
 * interval, amount and deviation, plus a command, current price and profit. Requests leave through
 * DoRequest and the RequestSubmitted event.
 */
using Client.GUI.Base.Data;
using Shared.Public;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TradePlugin.Proxy.Data;

namespace TradeEA.Client.ViewModels
{
    public interface IActionViewModel
    {
        List<LocalizedSymbolInfo> Symbols { get; }

        LocalizedSymbolInfo SelectedSymbol { get; set; }

        TradeActionType SelectedActionType { get; set; }

        IntervalPayout SelectedInterval { get; set; }

        double SelectedAmount { get; set; }

        int SelectedDeviation { get; set; }

        int DeviationInterval { get; }

        string Currency { get; }

        ICommand Command { get; }

        bool CanChangeSymbol { get; set; }

        bool IsAuto { get; set; }

        /// <summary>
        /// Takes a request together with its callback result; how the view reacts is left to the
        /// implementation.
        /// </summary>
        void Callback(BoRequest request, BoRequestCallback callback);

        event Action<BoRequest> RequestSubmitted;

        /// <summary>
        /// Use this method to start trading.
        /// </summary>
        void DoRequest(BoRequest request);

        decimal CurrentPrice { get; set; }

        decimal Profit { get; set; }
    }
}
