// Stand-in for the trading servers, which this repository doesn't hold: the market they serve.
// A few symbols come from data.json (symbol, market, name, lot size, last/bid/ask, volume, news);
// a timer with a seeded Random nudges each price by small steps and prints a trade, so quotes,
// prints, depth and fills move; history bars are computed from the symbol's base price, the same
// bars for the same request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.TradingServers
{
	public class SymbolData
	{
		public string Symbol { get; set; }
		public string Market { get; set; }
		public string Name { get; set; }
		public string PrimaryMarket { get; set; }
		public double LotSize { get; set; } = 1;
		public double Last { get; set; }
		public double Bid { get; set; }
		public double Ask { get; set; }
		public double PrevClose { get; set; }
		public long Volume { get; set; }
		public long AvgVolume { get; set; }
		public bool EasyToBorrow { get; set; } = true;
		public string[] News { get; set; } = new string[0];
	}

	/// <summary>Live state of one symbol; read and written under the MarketData lock.</summary>
	public class SymbolState
	{
		public SymbolData Data;
		public string FullSymbol;
		public MajorMarkets Market;
		public double Last, Bid, Ask, Open, High, Low;
		public long BidSize, AskSize, Volume, LastSize;
		public readonly List<MarketPrint> Prints = new List<MarketPrint>();
	}

	/// <summary>One price move: the print it made and whether it set a new day high or low.</summary>
	public class Tick
	{
		public string Symbol;
		public bool NewHigh, NewLow;
		public int Number;
	}

	public class MarketData : IDisposable
	{
		public const double PriceStep = 0.01;
		private const int MaxBars = 5000;
		private readonly Dictionary<string, SymbolState> symbols;
		private readonly Random random;
		private readonly int tickMilliseconds;
		private readonly DateTime started = DateTime.UtcNow;
		private Timer timer;
		private int ticks;

		public MarketData(string dataFile, int seed, int tickMilliseconds)
		{
			random = new Random(seed);
			this.tickMilliseconds = tickMilliseconds;
			var data = JsonSerializer.Deserialize<List<SymbolData>>(File.ReadAllText(dataFile));
			symbols = data.ToDictionary(d => d.Symbol + SymbolUtils.SymbolSeparator + d.Market, Create, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>Raised after every price move, outside the lock.</summary>
		public event Action<Tick> Ticked;

		public IEnumerable<string> Symbols => symbols.Keys;

		public void Start() => timer = new Timer(_ => Move(), null, tickMilliseconds, tickMilliseconds);

		public void Dispose() => timer?.Dispose();

		public static DateTime LocalNow(MajorMarkets market) => MarketTimeZones.ConvertUtcToLocalMarketTime(DateTime.UtcNow, market);

		public bool IsKnown(string symbol) => symbol != null && symbols.ContainsKey(symbol);

		private SymbolState Create(SymbolData d)
		{
			var s = new SymbolState
			{
				Data = d, FullSymbol = d.Symbol + SymbolUtils.SymbolSeparator + d.Market, Last = d.Last, Bid = d.Bid, Ask = d.Ask,
				Open = d.PrevClose > 0 ? d.PrevClose : d.Last, BidSize = 300, AskSize = 300, Volume = d.Volume
			};
			s.Market = s.FullSymbol.GetMarket();
			s.High = Math.Max(s.Open, s.Last);
			s.Low = Math.Min(s.Open, s.Last);
			// The day so far: twenty prints a minute apart, walking back from the last price.
			var price = d.Last;
			var now = LocalNow(s.Market);
			for (var i = 0; i < 20; i++)
			{
				s.Prints.Insert(0, Print(s, Round(price), 100 * random.Next(1, 6), now.AddMinutes(-i)));
				price *= 1 + (random.NextDouble() - 0.5) * 0.002;
			}
			return s;
		}

		private static double Round(double price) => Math.Max(PriceStep, Math.Round(Math.Round(price / PriceStep) * PriceStep, 2));

		private MarketPrint Print(SymbolState s, double price, long size, DateTime time) => new MarketPrint
		{
			Symbol = s.FullSymbol, Price = price, Size = size, Time = time, Exchange = Exchange.Q, Volume = s.Volume,
			High = s.High, Low = s.Low, Open = s.Open, Close = s.Data.PrevClose, Hit = price >= s.Ask ? HitType.AtAsk : price <= s.Bid ? HitType.AtBid : HitType.Between,
			DoesUpdateLastPrice = true
		};

		/// <summary>Moves every symbol one small random step and prints a trade at the new bid or ask.</summary>
		private void Move()
		{
			var moved = new List<Tick>();
			lock (symbols)
			{
				var number = ++ticks;
				foreach (var s in symbols.Values)
				{
					var spread = Math.Max(PriceStep, Round(s.Last * 0.0002));
					s.Last = Round(s.Last * (1 + (random.NextDouble() - 0.5) * 0.003));
					s.Bid = Round(s.Last - PriceStep * random.Next(0, 2));
					s.Ask = Round(s.Bid + spread);
					s.BidSize = 100 * random.Next(1, 10);
					s.AskSize = 100 * random.Next(1, 10);
					s.LastSize = 100 * random.Next(1, 6);
					s.Volume += s.LastSize;
					var tick = new Tick { Symbol = s.FullSymbol, NewHigh = s.Last > s.High, NewLow = s.Last < s.Low, Number = number };
					s.High = Math.Max(s.High, s.Last);
					s.Low = Math.Min(s.Low, s.Last);
					s.Prints.Add(Print(s, s.Last, s.LastSize, LocalNow(s.Market)));
					if (s.Prints.Count > 1000) s.Prints.RemoveAt(0);
					moved.Add(tick);
				}
			}
			foreach (var tick in moved)
				try
				{
					Ticked?.Invoke(tick);
				}
				catch (Exception e)
				{
					Log.Info("Market", $"tick handler failed: {e}");
				}
		}

		private T Read<T>(string symbol, Func<SymbolState, T> read)
		{
			lock (symbols)
				return symbols.TryGetValue(symbol ?? "", out var s) ? read(s) : default;
		}

		public SymbolData Data(string symbol) => Read(symbol, s => s.Data);

		/// <summary>(bid, ask, last) now, or null for an unknown symbol.</summary>
		public (double Bid, double Ask, double Last)? Quote(string symbol) => Read(symbol, s => ((double, double, double)?)(s.Bid, s.Ask, s.Last));

		public BidAskQuote BidAsk(string symbol) => Read(symbol, s =>
		{
			var time = LocalNow(s.Market).TimeOfDay;
			return new BidAskQuote
			{
				Symbol = s.FullSymbol, Bid = new PriceSizeTime { Price = s.Bid, Size = s.BidSize, Time = time },
				Ask = new PriceSizeTime { Price = s.Ask, Size = s.AskSize, Time = time }
			};
		});

		public MarketPrint LastPrint(string symbol) => Read(symbol, s => (MarketPrint)s.Prints[s.Prints.Count - 1].Clone());

		public List<MarketPrint> Prints(string symbol) => Read(symbol, s => s.Prints.Select(p => (MarketPrint)p.Clone()).ToList());

		public Level1Quote Level1(string symbol)
		{
			var quote = BidAsk(symbol);
			var print = LastPrint(symbol);
			return Read(symbol, s => new Level1Quote
			{
				Quote = quote, LastPrint = print, PreviousClose = s.Data.PrevClose, AvgVolume = s.Data.AvgVolume, LotSize = s.Data.LotSize,
				PriceIncrement = PriceStep, StepPrice = PriceStep, Section = s.Data.PrimaryMarket, LongName = s.Data.Name, ShortName = s.Data.Symbol,
				LatName = s.Data.Name, ImbalanceUpdate = Imbalance(s)
			});
		}

		public NYSEImbalanceUpdate Imbalance(string symbol) => Read(symbol, Imbalance);

		private NYSEImbalanceUpdate Imbalance(SymbolState s)
		{
			var side = (ticks / 10) % 2 == 0 ? 1 : -1;
			return new NYSEImbalanceUpdate
			{
				Symbol = s.FullSymbol, Time = LocalNow(s.Market).TimeOfDay, Price = s.Last, RegulatoryVolume = side * 100 * (1 + ticks % 50),
				PairedVolume = s.Volume / 20, InitVol = s.Volume / 25, CumVol = s.Volume / 10
			};
		}

		/// <summary>Ten price levels a side around the best bid and ask; updates rewrite every row by index.</summary>
		public L2QuoteLine[] Book(string symbol) => Read(symbol, s =>
		{
			var time = LocalNow(s.Market).TimeOfDay;
			return Enumerable.Range(0, 10).Select(i => new L2QuoteLine
			{
				Bid = new PriceSizeTime { Price = Round(s.Bid - i * PriceStep), Size = i == 0 ? s.BidSize : 100 * (1 + (i * 7 + ticks) % 9), Time = time },
				Ask = new PriceSizeTime { Price = Round(s.Ask + i * PriceStep), Size = i == 0 ? s.AskSize : 100 * (1 + (i * 5 + ticks) % 9), Time = time }
			}).ToArray();
		});

		public List<FinancialInstrument> Instruments(MajorMarkets market)
		{
			lock (symbols)
				return symbols.Values.Where(s => s.Market == market).Select(s => new FinancialInstrument(s.FullSymbol, s.Data.Name, s.Data.PrimaryMarket)).ToList();
		}

		/// <summary>Today's values for the filter server: price, volume, the day's range in percent, average volume, day low.</summary>
		public (double Price, long Volume, double Volatility, long AverageVolume, double Low)? Stats(string symbol) =>
			Read(symbol, s => ((double, long, double, long, double)?)(s.Last, s.Volume, s.Low > 0 ? (s.High - s.Low) / s.Low * 100 : 0, s.Data.AvgVolume, s.Low));

		public DateTime StartedUtc => started;

		/// <summary>A stable string hash (string.GetHashCode differs between runs).</summary>
		private static int StableHash(string text)
		{
			unchecked
			{
				var hash = (int)2166136261;
				foreach (var c in text) hash = (hash ^ c) * 16777619;
				return hash & 0x7fffffff;
			}
		}

		/// <summary>The symbol's price at a moment: slow waves around its base price, the same for the same moment.</summary>
		private static double PathPrice(string symbol, double basePrice, DateTime time)
		{
			var days = (time - new DateTime(2000, 1, 1)).TotalDays;
			var phase = StableHash(symbol) % 1000 / 1000.0 * 2 * Math.PI;
			return basePrice * (1 + 0.04 * Math.Sin(days * 2 * Math.PI / 23 + phase) + 0.015 * Math.Sin(days * 2 * Math.PI / 3.7 + 2 * phase)
			                      + 0.004 * Math.Sin(days * 2 * Math.PI * 13 + 3 * phase));
		}

		/// <summary>
		/// Bars of the interval between begin and end (market local time, as prints carry), built from the
		/// symbol's base price: intraday bars in regular hours (9:30-16:00) on weekdays, day, week and
		/// month bars by their first day. At most the last 5000 bars; none for an unknown symbol.
		/// </summary>
		public List<BarChart> Bars(string symbol, ChartIntervals interval, DateTime begin, DateTime end)
		{
			var data = Data(symbol);
			var bars = new List<BarChart>();
			if (data == null) return bars;
			var now = LocalNow(symbol.GetMarket());
			if (end > now) end = now;
			foreach (var (time, start, stop) in Periods(interval, end))
			{
				if (stop <= begin || bars.Count >= MaxBars) break;
				if (start > end) continue;
				var noise = new Random(StableHash(symbol) ^ (int)(start.Ticks / TimeSpan.TicksPerMinute));
				var open = Round(PathPrice(symbol, data.Last, start));
				var close = Round(PathPrice(symbol, data.Last, stop));
				bars.Add(new BarChart(time, open, Round(Math.Max(open, close) * (1 + 0.002 * noise.NextDouble())), Round(Math.Min(open, close) * (1 - 0.002 * noise.NextDouble())),
					close, (long)(data.AvgVolume * Math.Min(1, (stop - start).TotalHours / 6.5) * (0.5 + noise.NextDouble())), symbol) { Interval = interval });
			}
			bars.Reverse();
			return bars;
		}

		/// <summary>Bar periods (bar time, trading start, trading stop) from the one holding 'end' backwards, weekdays only.</summary>
		private static IEnumerable<(DateTime Time, DateTime Start, DateTime Stop)> Periods(ChartIntervals interval, DateTime end)
		{
			var minutes = interval switch
			{
				ChartIntervals.Min1 => 1, ChartIntervals.Min5 => 5, ChartIntervals.Min15 => 15, ChartIntervals.Min30 => 30, ChartIntervals.Hour => 60, _ => 0
			};
			var key = interval == ChartIntervals.Week ? end.Date.AddDays(-(((int)end.DayOfWeek + 6) % 7))
				: interval == ChartIntervals.Month ? new DateTime(end.Year, end.Month, 1) : end.Date;
			for (var n = 0; n < 20000 && key.Year > 1990; n++)
			{
				var weekday = key.DayOfWeek != DayOfWeek.Saturday && key.DayOfWeek != DayOfWeek.Sunday;
				if (minutes > 0 && weekday)
					for (var slot = (int)Math.Ceiling(390.0 / minutes) - 1; slot >= 0; slot--)
					{
						var start = key.AddHours(9.5).AddMinutes(slot * minutes);
						yield return (minutes == 60 ? start.AddMinutes(-30) : start, start, start.AddMinutes(minutes));
					}
				else if (interval == ChartIntervals.Day && weekday)
					yield return (key, key.AddHours(9.5), key.AddHours(16));
				else if (interval == ChartIntervals.Week)
					yield return (key, key.AddHours(9.5), key.AddDays(4).AddHours(16));
				else if (interval == ChartIntervals.Month)
					yield return (key, key.AddHours(9.5), key.AddMonths(1).AddDays(-1).AddHours(16));
				key = interval == ChartIntervals.Week ? key.AddDays(-7) : interval == ChartIntervals.Month ? key.AddMonths(-1) : key.AddDays(-1);
			}
		}

		/// <summary>Pre-market 4:00, regular session 9:30, post-market 16:00, closed 20:00 (market time) on each weekday between begin and end, in UTC.</summary>
		public static List<MarketEvent> Schedule(MajorMarkets market, DateTime beginUtc, DateTime? endUtc)
		{
			var events = new List<MarketEvent>();
			var first = MarketTimeZones.ConvertUtcToLocalMarketTime(beginUtc, market).Date;
			var last = MarketTimeZones.ConvertUtcToLocalMarketTime(endUtc ?? beginUtc.AddDays(7), market).Date;
			for (var day = first; day <= last && day <= first.AddDays(400); day = day.AddDays(1))
			{
				if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday) continue;
				foreach (var (hours, type) in new[] { (4.0, TradeScheduleEventType.PreMarket), (9.5, TradeScheduleEventType.Trading), (16.0, TradeScheduleEventType.PostMarket), (20.0, TradeScheduleEventType.MarketClosed) })
					events.Add(new MarketEvent { Type = type, Time = DateTime.SpecifyKind(day.AddHours(hours).ConvertLocalMarketTimeToUtc(market), DateTimeKind.Utc) });
			}
			return events;
		}
	}
}
