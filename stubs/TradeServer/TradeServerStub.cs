namespace TradeServer { }
