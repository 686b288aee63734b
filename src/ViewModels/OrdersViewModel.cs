/*
 * Turns the orders model's trade array into per-trade view models and keeps open trades priced
 * from live quotes. The constructor subscribes to both models' events and then builds the list
 * once from the trades already held. Each trade update rebuilds the whole list and raises a Trades
 * change. Each quote pushes its bid into every open trade of the same symbol.
 */
using System.Collections.Generic;
using System.Linq;
using Client.GUI.Base.Models;
using Client.GUI.Base.Prism;
using Shared.Public;
using TradePlugin.Proxy.Data;

namespace TradeEA.Client.ViewModels
{
    public sealed class OrdersViewModel : BindableBase
    {
        private readonly OrdersModel _model;

        private readonly QuotesModel _quotesModel;

        private List<TradeViewModel> _trades = new List<TradeViewModel>();

        public List<TradeViewModel> Trades
        {
            get { return _trades; }
            set { SetProperty(ref _trades, value, "Trades"); }
        }

        public OrdersViewModel(OrdersModel model, QuotesModel quotesModel)
        {
            _model = model;
            _quotesModel = quotesModel;
            _model.TradesUpdated += TradesUpdated;
            quotesModel.QuotesUpdated += QuotesUpdated;

            TradesUpdated(_model.Trades);
        }

        private void QuotesUpdated(BoQuote boQuote)
        {
            // A trade counts as open while it has no close time, so closed trades keep their final
            // price.
            var tradesToUpdate =
                Trades.Where(t => !t.Trade.CloseTime.HasValue && t.Trade.Symbol == boQuote.Symbol);

            if (tradesToUpdate != null)
            {
                foreach (var trade in tradesToUpdate)
                {
                    trade.SetCurrentPrice(boQuote.Bid);
                }
            }
        }

        private void TradesUpdated(Trade[] trades)
        {
            Trades = trades.Select(CreateTradeViewModel).ToList();
        }

        private TradeViewModel CreateTradeViewModel(Trade trade)
        {
            var model = new TradeViewModel(trade, _model.TimeOffset);
            if (!trade.CloseTime.HasValue)
            {
                // A new open trade starts at the quotes model's current price, so it shows a price
                // before the next quote arrives.
                model.SetCurrentPrice(_quotesModel.GetCurrentPrice(trade.Symbol));
            }
            return model;
        }
    }
}
