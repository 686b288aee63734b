// Stands in for the trading server, which cannot be had here, and for the trading terminal beside
// which the client runs (the terminal's user picking a symbol). It runs in the client's process;
// every answer is computed from its state and the request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Client.GUI.Base.Hooking;
using Shared.Public;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;

namespace TradeServer
{
    /// <summary>
    /// A trading server in memory: one demo account, four binary-option symbols, two forex symbols.
    /// All state sits behind one lock; events are raised outside it, because their handlers may
    /// send new requests.
    /// </summary>
    public class TradeServerStub : ITradeServer, ISymbolSpy
    {
        private static readonly TimeSpan ServerOffset = TimeSpan.FromHours(2);

        private readonly object _lock = new object();
        private readonly Func<DateTimeOffset> _clock;
        private readonly TimeSpan _latency;
        private readonly Random _random = new Random();
        private readonly Dictionary<string, Price> _prices = new Dictionary<string, Price>();
        private readonly List<SymbolConfiguration> _boSymbols = new List<SymbolConfiguration>();
        private readonly List<AmountInfo> _fxSymbols = new List<AmountInfo>();
        private readonly Dictionary<string, string> _translations = new Dictionary<string, string>();
        private readonly List<Trade> _trades = new List<Trade>();
        // Positions are never closed or reported, so of each only its margin is kept.
        private readonly List<decimal> _positionMargins = new List<decimal>();
        private decimal _balance = 10000m;
        private long _nextTicket = 1000;
        private Timer _timer;

        /// <summary>
        /// Each answer to a request comes after the latency, as it would over a network.
        /// </summary>
        public TradeServerStub(Func<DateTimeOffset> clock = null, TimeSpan latency = default(TimeSpan))
        {
            _clock = clock ?? (() => DateTimeOffset.Now);
            _latency = latency;
            AddPrice("EURUSD", 5, 1.08500m, 0.00010m, 1000m, 100000m);
            AddPrice("GBPUSD", 5, 1.26500m, 0.00015m, 0m, 0m);
            AddPrice("USDJPY", 3, 151.250m, 0.015m, 1000m, 660m);
            AddPrice("GOLD", 2, 2350.00m, 0.30m, 0m, 0m);
            AddBoSymbol("EURUSD", true, (60, 80m), (300, 85m));
            AddBoSymbol("GBPUSD", true, (60, 78m), (300, 83m));
            AddBoSymbol("USDJPY", false, (60, 80m), (180, 82m), (300, 85m));
            AddBoSymbol("GOLD", false, (60, 75m), (300, 80m));
            AddFxSymbol("EURUSD", "EUR", "USD");
            AddFxSymbol("USDJPY", "USD", "JPY");
            _translations["GOLD"] = "Gold";
            _translations["USDJPY"] = "USD/JPY";
        }

        public event Action<AccountInfo> AccountReceived;

        public event Action<double, double> BalanceReceived;

        public event Action<SymbolConfiguration[]> BoConfigurationReceived;

        public event Action<AmountInfo[]> FxConfigurationReceived;

        public event Action<IDictionary<string, string>> TranslationsReceived;

        public event Action<Trade[]> TradesReceived;

        public event Action<BoQuote> QuoteReceived;

        public event Action<DateTime> ServerTimeReceived;

        public event Action<string> SymbolSelected;

        public void Connect()
        {
            Action balance, prices;
            Trade[] trades;
            lock (_lock)
            {
                balance = Snapshot(false);
                trades = CopyTrades();
                prices = PriceSnapshot();
            }
            // The configuration is only written in the constructor, so it is read here unlocked.
            AccountReceived?.Invoke(new AccountInfo { Server = "DLS-Demo", Currency = "USD" });
            balance();
            BoConfigurationReceived?.Invoke(_boSymbols.ToArray());
            FxConfigurationReceived?.Invoke(_fxSymbols.ToArray());
            TranslationsReceived?.Invoke(new Dictionary<string, string>(_translations));
            TradesReceived?.Invoke(trades);
            prices();
        }

        /// <summary>
        /// Ticks once a second until the process ends.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(state => Tick(), null, 1000, 1000);
                }
            }
        }

        public void Tick()
        {
            Action account, prices;
            lock (_lock)
            {
                var now = Now();
                // Expired trades close before the prices move, at the price that stood until this
                // tick, so that whoever set a price and then ticks knows the close price.
                var expired = _trades.Where(t => t.CloseTime == null && t.ExpirationTime <= now).ToList();
                foreach (var trade in expired)
                {
                    Close(trade, now);
                }
                // The account goes out on every tick, as a server's free margin follows prices.
                account = Snapshot(expired.Count > 0);
                foreach (var price in _prices.Values)
                {
                    price.Bid += _random.Next(-3, 4) * price.Point;
                }
                prices = PriceSnapshot();
            }
            account();
            prices();
        }

        public void SetPrice(string symbol, decimal bid)
        {
            BoQuote quote;
            lock (_lock)
            {
                Price price;
                if (!_prices.TryGetValue(symbol, out price))
                {
                    throw new ArgumentException("Unknown symbol " + symbol, nameof(symbol));
                }
                price.Bid = Math.Round(bid, price.Digits);
                quote = Quote(symbol);
            }
            QuoteReceived?.Invoke(quote);
        }

        public void SelectSymbol(string symbol)
        {
            SymbolSelected?.Invoke(symbol);
        }

        public BoRequestCallback Send(BoRequest request)
        {
            BoRequestCallback answer;
            Action raise;
            Thread.Sleep(_latency);
            lock (_lock)
            {
                answer = OpenTrade(request);
                raise = answer.IsError ? null : Snapshot(true);
            }
            raise?.Invoke();
            return answer;
        }

        public BoRequestCallback Send(FxRequest request)
        {
            BoRequestCallback answer;
            Action raise;
            Thread.Sleep(_latency);
            lock (_lock)
            {
                answer = OpenPosition(request);
                raise = answer.IsError ? null : Snapshot(false);
            }
            raise?.Invoke();
            return answer;
        }

        private BoRequestCallback OpenTrade(BoRequest request)
        {
            var symbol = _boSymbols.FirstOrDefault(s => s.Name == request.Symbol);
            if (symbol == null)
            {
                return Invalid(request.Guid, $"Unknown symbol {request.Symbol}");
            }
            var offer = symbol.IntervalPayouts.FirstOrDefault(p => p.Interval == request.Interval);
            if (offer == null)
            {
                return Invalid(request.Guid, $"No {request.Interval}s trades on {symbol.Name}");
            }
            if (request.Amount <= 0 || request.Amount > _balance)
            {
                return Invalid(request.Guid, $"Amount {request.Amount} is not within 0 and the balance {_balance}");
            }
            if (request.Payout != offer.PayoutInfo.WinPayout)
            {
                return BoRequestCallback.CreateError(request.Guid, RetCodes.Requote, $"Payout is now {offer.PayoutInfo.WinPayout}%");
            }
            var now = Now();
            var price = _prices[symbol.Name];
            var trade = new Trade
            {
                Ticket = _nextTicket++,
                Symbol = symbol.Name,
                Action = request.Action,
                Amount = request.Amount,
                Payout = offer.PayoutInfo.WinPayout,
                Digits = price.Digits,
                OpenPrice = price.Bid,
                ClosePrice = price.Bid,
                OpenTime = now,
                ExpirationTime = now.AddSeconds(offer.Interval)
            };
            _trades.Add(trade);
            _balance -= request.Amount;
            return BoRequestCallback.Create(request.Guid, trade.Ticket);
        }

        private BoRequestCallback OpenPosition(FxRequest request)
        {
            var symbol = _fxSymbols.FirstOrDefault(s => s.Symbol == request.Symbol);
            if (symbol == null)
            {
                return Invalid(request.Guid, $"Unknown symbol {request.Symbol}");
            }
            if (request.Amount < symbol.Min || request.Amount > symbol.Max)
            {
                return Invalid(request.Guid, $"Lots {request.Amount} are not within {symbol.Min} and {symbol.Max}");
            }
            var margin = request.Amount * _prices[symbol.Symbol].MarginRequired;
            if (margin > FreeMargin())
            {
                return Invalid(request.Guid, $"Margin {margin} is above the free margin {FreeMargin()}");
            }
            _positionMargins.Add(margin);
            return BoRequestCallback.Create(request.Guid, _nextTicket++);
        }

        private void Close(Trade trade, DateTimeOffset now)
        {
            trade.ClosePrice = _prices[trade.Symbol].Bid;
            trade.CloseTime = now;
            var move = trade.ClosePrice.CompareTo(trade.OpenPrice) * (trade.Action == TradeAction.Buy ? 1 : -1);
            if (move > 0)
            {
                trade.Profit = trade.Amount * trade.Payout / 100;
                _balance += trade.Amount + trade.Profit;
            }
            else if (move == 0)
            {
                trade.Profit = 0;
                _balance += trade.Amount;
            }
            else
            {
                trade.Profit = -trade.Amount;
            }
        }

        private static BoRequestCallback Invalid(Guid guid, string message)
        {
            return BoRequestCallback.CreateError(guid, RetCodes.InvalidData, message);
        }

        /// <summary>
        /// Taken under the lock, raised after it: the balance and free margin, and the trades if asked.
        /// </summary>
        private Action Snapshot(bool withTrades)
        {
            var balance = (double)_balance;
            var freeMargin = (double)FreeMargin();
            var trades = withTrades ? CopyTrades() : null;
            return () =>
            {
                BalanceReceived?.Invoke(balance, freeMargin);
                if (trades != null)
                {
                    TradesReceived?.Invoke(trades);
                }
            };
        }

        /// <summary>
        /// Taken under the lock, raised after it: a quote per symbol, then the server time.
        /// </summary>
        private Action PriceSnapshot()
        {
            var quotes = _prices.Keys.Select(Quote).ToArray();
            var now = Now();
            return () =>
            {
                foreach (var quote in quotes)
                {
                    QuoteReceived?.Invoke(quote);
                }
                ServerTimeReceived?.Invoke(now.DateTime);
            };
        }

        private DateTimeOffset Now()
        {
            return _clock().ToOffset(ServerOffset);
        }

        private decimal FreeMargin()
        {
            return _balance - _positionMargins.Sum();
        }

        private BoQuote Quote(string symbol)
        {
            var price = _prices[symbol];
            return new BoQuote
            {
                Symbol = symbol,
                Bid = price.Bid,
                Ask = price.Bid + price.Spread,
                MarginRequired = price.MarginRequired,
                DeltaPerLot = price.DeltaPerLot
            };
        }

        /// <summary>
        /// Copies, so that what was sent does not change under its receiver when a trade closes.
        /// </summary>
        private Trade[] CopyTrades()
        {
            return _trades.Select(t => new Trade
            {
                Ticket = t.Ticket,
                Symbol = t.Symbol,
                Action = t.Action,
                Amount = t.Amount,
                Payout = t.Payout,
                OpenPrice = t.OpenPrice,
                ClosePrice = t.ClosePrice,
                OpenTime = t.OpenTime,
                ExpirationTime = t.ExpirationTime,
                CloseTime = t.CloseTime,
                Profit = t.Profit,
                Digits = t.Digits
            }).ToArray();
        }

        private void AddPrice(string symbol, int digits, decimal bid, decimal spread, decimal marginRequired, decimal deltaPerLot)
        {
            var point = 1m / (decimal)Math.Pow(10, digits);
            _prices[symbol] = new Price { Digits = digits, Point = point, Bid = bid, Spread = spread, MarginRequired = marginRequired, DeltaPerLot = deltaPerLot };
        }

        private void AddBoSymbol(string symbol, bool isAutoAllowed, params (int Interval, decimal Payout)[] payouts)
        {
            _boSymbols.Add(new SymbolConfiguration
            {
                Name = symbol,
                IntervalPayouts = payouts.Select(p => new IntervalPayout { Interval = p.Interval, PayoutInfo = new PayoutInfo { WinPayout = p.Payout } }).ToList(),
                Amount = new AmountInfo { Symbol = symbol, Digits = _prices[symbol].Digits, Min = 1, Max = 1000, Step = 1 },
                IsAutoAllowed = isAutoAllowed
            });
        }

        private void AddFxSymbol(string symbol, string currencyMargin, string currencyProfit)
        {
            _fxSymbols.Add(new AmountInfo
            {
                Symbol = symbol,
                Digits = _prices[symbol].Digits,
                CurrencyMargin = currencyMargin,
                CurrencyProfit = currencyProfit,
                Min = 0.01m,
                Max = 10m,
                Step = 0.01m
            });
        }

        private class Price
        {
            public int Digits;
            public decimal Point;
            public decimal Bid;
            public decimal Spread;
            public decimal MarginRequired;
            public decimal DeltaPerLot;
        }
    }
}
