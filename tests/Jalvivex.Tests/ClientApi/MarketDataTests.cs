/*
 * Runs the client-side market data pieces one at a time against small fakes: the market schedule
 * cache fed through an in-process bus, the level 1 and level 2 quote caches, the timed job
 * scheduler and the yesterday-close service. Each test builds its own objects, so the tests share
 * nothing but the fixed instant T0. The private fakes replace real dependencies: a schedule cache
 * that answers nothing, a timer whose tick the test fires by hand, and a history provider and
 * manager that give back fixed daily bars or a failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.ClientApi.Data.YesterdayClose;
using Jalvivex.ClientApi.Schedule;
using Jalvivex.ClientApi.Timer;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Common.Time;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	public class MarketDataTests
	{
		/// <summary>
		/// Start of the schedule day at 08:00 UTC, and the base that Schedule measures event hours
		/// from.
		/// </summary>
		private static readonly DateTime T0 = new DateTime(2024, 1, 2, 8, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Places each event at the given clock hour of T0's day. For example, hour 12 becomes T0
		/// plus 4 hours, which is 12:00 UTC.
		/// </summary>
		private static MarketScheduleResponse Schedule(Guid requestId, params (TradeScheduleEventType Type, int Hour)[] events) => new MarketScheduleResponse
		{
			RequestId = requestId, Market = MajorMarkets.UTEX,
			Events = events.Select(e => new MarketEvent { Type = e.Type, Time = T0.AddHours(e.Hour - 8) }).ToList(),
		};

		[Fact]
		public void ScheduleCacheAsksTheDataServerOnceAndFollowsItsUpdates()
		{
			var bus = new SimpleBus();
			// Every schedule response in this test is sent with these headers, which name the data
			// server channel as the sender.
			var fromDataServer = new Dictionary<string, string[]> { { "from", new[] { ChannelNames.DataServerChannel } } };
			var requests = new List<MarketScheduleRequest>();
			// Answers each schedule request with a five-phase day that echoes the request id, and
			// records the request so the test can count them.
			bus.Subscribe<MarketScheduleRequest>((request, headers) =>
			{
				requests.Add(request);
				bus.Send(Schedule(request.RequestId, (TradeScheduleEventType.PreMarket, 8), (TradeScheduleEventType.Trading, 9),
					(TradeScheduleEventType.Break, 12), (TradeScheduleEventType.Trading, 13), (TradeScheduleEventType.PostMarket, 17)), fromDataServer);
			});
			var provider = new MarketScheduleProvider(bus);
			provider.Start();
			// UTEX keeps London time, which the schedule takes as UTC.
			var cache = new MarketScheduleCache(provider, MajorMarkets.UTEX, new MarketTimeService(new SimpleTimeService()));

			var received = new BlockingCollection<MarketScheduleContainer>();
			var subscription = cache.GetEventsAndUpdates(MajorMarkets.UTEX, T0, T0.AddHours(12), received.Add);
			// The first container is the snapshot of the asked interval, 08:00 to 20:00, and it
			// holds all five events.
			Assert.True(received.TryTake(out var snapshot, 20000));
			Assert.Equal(5, snapshot.TradeScheduleEvents.Count());
			// 12:30 (T0 plus 4.5 hours) lies between the 12:00 break and the 13:00 trading phase,
			// so the phase is Break.
			Assert.Equal(TradeScheduleEventType.Break, cache.GetPhase(T0.AddHours(4.5)).Value.Type);
			// The interval 09:00 to 18:00 lies inside what the first answer covered, so there is
			// no handle to wait on and no second request goes out.
			Assert.Null(cache.EnsureTimeInterval(T0.AddHours(1), T0.AddHours(10)));
			Assert.Single(requests);

			// An unasked update calls off the break: its phases replace all the cache held between its first and last.
			bus.Send(Schedule(Guid.Empty, (TradeScheduleEventType.Trading, 9), (TradeScheduleEventType.PostMarket, 17)), fromDataServer);
			// The subscriber gets the update as its own container holding only its two events, not
			// as a fresh snapshot.
			Assert.True(received.TryTake(out var update, 20000));
			Assert.Equal(2, update.TradeScheduleEvents.Count());
			// The 12:00 break and 13:00 trading phase are gone, so 12:30 now falls in the phase
			// that began at 09:00.
			Assert.Equal(TradeScheduleEventType.Trading, cache.GetPhase(T0.AddHours(4.5)).Value.Type);
			// From 10:00, the next phase in the updated cache is PostMarket at 17:00.
			Assert.Equal(TradeScheduleEventType.PostMarket, cache.GetNextPhase(T0.AddHours(2)).Value.Type);

			// After disposal the cache still takes updates, so 14:30 becomes a Break, but the
			// handler is no longer called and received stays empty.
			subscription.Dispose();
			bus.Send(Schedule(Guid.Empty, (TradeScheduleEventType.Break, 14), (TradeScheduleEventType.Trading, 15)), fromDataServer);
			Assert.Equal(TradeScheduleEventType.Break, cache.GetPhase(T0.AddHours(6.5)).Value.Type);
			Assert.Empty(received);
		}

		/// <summary>
		/// A schedule cache where every query returns null and the update event drops its handlers.
		/// It shows what a subscription does when no phases come back.
		/// </summary>
		private class UncoveredSchedule : IMarketScheduleCache
		{
			public MajorMarkets Market => MajorMarkets.UTEX;
			public TradeScheduleEvent? GetPhase(DateTime time) => null;
			public TradeScheduleEvent? GetPhase(DateTimeOffset time) => null;
			public TradeScheduleEvent? GetCurrentPhase() => null;
			public TradeScheduleEvent[] GetPhases(DateTime from, DateTime to) => null;
			public WaitHandle EnsureTimeInterval(DateTime from, DateTime? to) => null;
			public event Action<IEnumerable<TradeScheduleEvent>> OnUpdate { add { } remove { } }
		}

		[Fact]
		public void ScheduleSnapshotWithoutPhasesArrivesEmpty()
		{
			// The cache holds the interval but gives no phase collection for it.
			var received = new List<MarketScheduleContainer>();
			// The snapshot is already in received when the constructor returns, and the null phase
			// array arrives as an empty collection rather than null.
			new MarketScheduleSubscriptionContext(new UncoveredSchedule(), MajorMarkets.UTEX, T0, null, received.Add);
			Assert.Empty(Assert.Single(received).TradeScheduleEvents);
		}

		[Fact]
		public void Level1CacheHoldsQuotesOfEnabledTickersAndTellsWhatChanged()
		{
			var cache = new BasicLevel1Cache();
			var changes = new List<PricesChangeType>();
			var asked = new List<string>();
			Level1Quote pushed = null;
			cache.Level1QuoteRequested += (s, e) => asked.Add(e.Ticker);
			cache.Subscribe("AAPL~US", (s, e) => changes.Add(e.PriceChangedType));
			// Only enabled tickers keep quotes; the end of the test shows what happens after
			// Disable.
			cache.Enable("AAPL~US");

			// Without a snapshot the handler waits and the quote is asked for; a print before the snapshot is dropped.
			Assert.NotNull(cache.FindLevel1Quote("AAPL~US", (ticker, quote) => pushed = quote));
			// The missing snapshot is requested through Level1QuoteRequested, once for the ticker.
			Assert.Equal(new[] { "AAPL~US" }, asked);
			cache.HandleMarketPrint(new MarketPrint { Symbol = "AAPL~US", Price = 10 });
			var snapshot = new Level1Quote { Quote = new BidAskQuote { Symbol = "AAPL~US" } };
			cache.HandleLevel1Quote(snapshot);
			// The waiting handler gets the snapshot as soon as it arrives.
			Assert.Same(snapshot, pushed);
			// With a quote cached, FindLevel1Quote returns null and calls the handler at once,
			// which is why pushed is already null on the next line.
			Assert.Null(cache.FindLevel1Quote("AAPL~US", (ticker, quote) => pushed = null));
			Assert.Null(pushed);

			var print = new MarketPrint { Symbol = "AAPL~US", Price = 11 };
			cache.HandleMarketPrint(print);
			var bidAsk = new BidAskQuote { Symbol = "AAPL~US" };
			cache.HandleBidAskQuote(bidAsk, BidAskDirection.FlatBidAsk);
			Assert.True(cache.TryGetLevel1Quote("AAPL~US", MajorMarkets.USMARKET, out var cached));
			Assert.Same(print, cached.LastPrint);
			Assert.Same(bidAsk, cached.Quote);
			// Each event gives one change. The snapshot counts as both prices changing, then the
			// print and the bid/ask each report their own side. The print dropped before the
			// snapshot added nothing.
			Assert.Equal(new[] { PricesChangeType.BothChanged, PricesChangeType.MarketPrintChanged, PricesChangeType.BidAskChanged }, changes);

			// Disabling drops the cached quote, so the same print neither brings the quote back
			// nor adds a fourth change.
			cache.Disable("AAPL~US");
			cache.HandleMarketPrint(print);
			Assert.False(cache.TryGetLevel1Quote("AAPL~US", MajorMarkets.USMARKET, out _));
			Assert.Equal(3, changes.Count);
		}

		[Fact]
		public void Level1CacheSendsPrintsOnWhileAnotherThreadDisablesTheTicker()
		{
			// For two seconds, a thread sends prints while this loop enables, fills and disables
			// the ticker. The test passes if neither side throws, and prints.Wait rethrows
			// anything the print loop hit.
			var cache = new BasicLevel1Cache();
			cache.Subscribe("AAPL~US", (s, e) => { });
			var print = new MarketPrint { Symbol = "AAPL~US", Price = 10 };
			using var stop = new CancellationTokenSource(2000);
			var prints = Task.Run(() => { while (!stop.IsCancellationRequested) cache.HandleMarketPrint(print); });
			while (!stop.IsCancellationRequested)
			{
				cache.Enable("AAPL~US");
				cache.HandleLevel1Quote(new Level1Quote { Quote = new BidAskQuote { Symbol = "AAPL~US" } });
				cache.Disable("AAPL~US");
			}
			prints.Wait();
		}

		private static PriceSizeTime Half(double price, long size) => new PriceSizeTime { Price = price, Size = size };

		/// <summary>
		/// Builds an update for one side of one book row; index is the row that row-based books
		/// overwrite.
		/// </summary>
		private static L2QuoteUpdatePart Part(bool bid, double price, long size, int index = 0) =>
			new L2QuoteUpdatePart { IsBid = bid, HalfQuote = Half(price, size), Index = index };

		[Fact]
		public void Level2BookTakesUsUpdatesByRowAndOthersByPrice()
		{
			var cache = new Level2Cache();
			foreach (var ticker in new[] { "AAPL~US", "BTC~UTEX" })
			{
				cache.Enable(ticker);
				cache.HandleL2QuoteSnapShot(new L2QuoteSnapShot { Symbol = ticker, Feed = Exchange.None + 1, Quote = new[]
				{
					new L2QuoteLine { Bid = Half(10, 5), Ask = Half(11, 5) },
					new L2QuoteLine { Bid = Half(9, 5), Ask = Half(12, 5) },
				} });
			}
			// Renders a ticker's single book as space-separated rows of bid price x size / ask
			// price x size, so each assert compares the whole book.
			string Book(string ticker) => string.Join(" ", cache.GetLevel2QuoteSnapshotList(ticker).Single().Quote.Select(l => $"{l.Bid.Price}x{l.Bid.Size}/{l.Ask.Price}x{l.Ask.Size}"));

			// US: row 1's bid is overwritten in place.
			cache.HandleL2QuoteUpdateCache(new L2QuoteUpdateCache { Symbol = "AAPL~US", Feed = Exchange.None + 1, Updates = new List<L2QuoteUpdatePart> { Part(true, 9.5, 7, 1) } });
			Assert.Equal("10x5/11x5 9.5x7/12x5", Book("AAPL~US"));

			// Elsewhere: a better bid enters at the top, an emptied ask level leaves, and each side is rebuilt in price order.
			cache.HandleL2QuoteUpdateCache(new L2QuoteUpdateCache { Symbol = "BTC~UTEX", Feed = Exchange.None + 1,
				Updates = new List<L2QuoteUpdatePart> { Part(true, 10.5, 2), Part(false, 11, 0) } });
			// Trace: the bids 10.5 and 10 fill the two rows in descending order, and the ask side
			// keeps only 12. The second row's missing ask prints as 0x0, and the old 9 bid is no
			// longer in the two rows.
			Assert.Equal("10.5x2/12x5 10x5/0x0", Book("BTC~UTEX"));
		}

		/// <summary>
		/// The test raises the tick by hand. The period is ignored, so one Tick call reaches every
		/// handler the schedule service added.
		/// </summary>
		private class Ticks : ITimerService
		{
			public EventHandler Tick;
			public void AddHandler(TimeSpan period, EventHandler handler) => Tick += handler;
			public void RemoveHandler(TimeSpan period, EventHandler handler) => Tick -= handler;
		}

		[Fact]
		public void ScheduledJobRunsOnTheFirstTickAtItsServerTime()
		{
			var time = new SimpleTimeService();
			var timer = new Ticks();
			var schedule = new ScheduleService(time, timer);
			var ran = new BlockingCollection<string>();
			var now = DateTimeOffset.UtcNow;
			// The two jobs due in an hour wait for ticks. The job an hour overdue runs without any
			// tick, as the next assert shows.
			var due = schedule.AddJob(now.AddHours(1), () => ran.Add("due"));
			var removed = schedule.AddJob(now.AddHours(1), () => ran.Add("removed"));
			schedule.AddJob(now.AddHours(-1), () => ran.Add("late"));
			Assert.True(ran.TryTake(out var late, 20000)); // jobs run on the thread pool, which other tests keep busy
			Assert.Equal("late", late);

			// The tick leaves the jobs of the next hour in the schedule.
			timer.Tick(timer, EventArgs.Empty);
			// Removal succeeds because this job has not run yet.
			Assert.True(schedule.TryRemoveJob(removed));
			// The server clock is two hours ahead of this machine's.
			time.UpdateDiff(DateTime.UtcNow.AddHours(2));
			// Server time is now two hours ahead, so jobs set an hour after local now are overdue
			// and this tick runs the one still scheduled.
			timer.Tick(timer, EventArgs.Empty);
			Assert.True(ran.TryTake(out var first, 20000));
			Assert.Equal("due", first);
			// A job that has already run has left the schedule, so removing it fails.
			Assert.False(schedule.TryRemoveJob(due));
		}

		/// <summary>
		/// Returns its Bars, or a faulted task carrying Failure, as an already finished task. Only
		/// GetData has behavior; the other two members throw.
		/// </summary>
		private class DailyBars : AbstractDataProvider<DateTime, OhlcDataPoint, OhlcProviderSettings>, IOhlcDataProvider
		{
			public DailyBars(OhlcProviderSettings settings) : base(settings) { }

			public OhlcDataPoint[] Bars;
			public Exception Failure;

			public override CancelableTask<IDataResult<DateTime, OhlcDataPoint>> GetData(DateTime from, DateTime to) =>
				new CancelableTask<IDataResult<DateTime, OhlcDataPoint>>(Failure != null ? Task.FromException<IDataResult<DateTime, OhlcDataPoint>>(Failure) :
					Task.FromResult<IDataResult<DateTime, OhlcDataPoint>>(new DataResult<DateTime, OhlcDataPoint>(DataResultType.Success, Bars)), new CancellationTokenSource());

			public override IDisposable SubscribeForUpdates(Action<IPointUpdateData<DateTime, OhlcDataPoint>> pointHandler) => throw new NotSupportedException();

			public override IDisposable GetDecimalDigits(DecimalDigitsHandler<DateTime> dataHandler) => throw new NotSupportedException();
		}

		/// <summary>
		/// Hands the same provider object to every request, cast to whatever type is asked for.
		/// </summary>
		private class Manager : IHistoryDataManager
		{
			public object Provider;
			public TDataProvider GetProvider<TDataProvider>(IDataProviderSettings settings) => (TDataProvider)Provider;
			public object GetProvider(IDataProviderParameters parameters) => Provider;
		}

		[Fact]
		public void YesterdaysCloseSkipsTodaysBar()
		{
			// One bar dated daysAgo days before today, with open, high, low and close all set to
			// the given price.
			OhlcDataPoint Day(int daysAgo, double close) => new OhlcDataPoint(DateTime.Today.AddDays(-daysAgo), close, close, close, close);
			// The bars four and three days back close at 5 and 6, and today's bar closes at 8.
			var bars = new DailyBars(default) { Bars = new[] { Day(4, 5), Day(3, 6), Day(0, 8) } };
			var service = new YesterdayClosePriceService(new Manager { Provider = bars });

			// Friday's close on a Monday that already has a bar; without it, the last bar is yesterday's.
			Assert.Equal(6, service.RequestYesterdayClosePriceAsync("AAPL~US").Result);
			// Without today's bar, the bar from three days back is the last one, so the answer is
			// still 6.
			bars.Bars = bars.Bars.Take(2).ToArray();
			Assert.Equal(6, service.RequestYesterdayClosePriceAsync("AAPL~US").Result);
			// A ticker with no market suffix gets null instead of a price.
			Assert.Null(service.RequestYesterdayClosePriceAsync("AAPL").Result);
		}

		[Fact]
		public void YesterdaysCloseOfAFailedHistoryRequestIsNull()
		{
			// GetData gives back a faulted task. The service turns the TimeoutException into a
			// null result, so reading Result does not throw.
			var service = new YesterdayClosePriceService(new Manager { Provider = new DailyBars(default) { Failure = new TimeoutException() } });
			var close = service.RequestYesterdayClosePriceAsync("AAPL~US");
			Assert.True(close.Wait(20000));
			Assert.Null(close.Result);
		}

		[Fact]
		public void YesterdaysCloseIsNullWhenOnlyTodayHasABar()
		{
			// Only today's bar exists, and today's bar is skipped, so no close remains.
			var bars = new DailyBars(default) { Bars = new[] { new OhlcDataPoint(DateTime.Today, 8, 8, 8, 8) } };
			var close = new YesterdayClosePriceService(new Manager { Provider = bars }).RequestYesterdayClosePriceAsync("AAPL~US");
			Assert.True(close.Wait(20000));
			Assert.Null(close.Result);
		}
	}
}
