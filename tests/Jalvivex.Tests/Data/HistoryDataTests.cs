/*
 * Exercises the OHLCV data layer: the in-memory cache building bars from prints and joining stored
 * intervals, interval union priority, an uplink that merges minute bars into five-minute bars, and
 * the manager that shares providers. MinuteBars answers every request with its fixed Bars array.
 * NoTimeouts accepts every timeout without ever firing it, so the uplink test depends only on
 * aggregation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Common.Threading.Timeouts;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Xunit;

namespace Jalvivex.Tests.Data
{
	public class HistoryDataTests
	{
		/// <summary>
		/// Every bar time is a number of minutes after this local time.
		/// </summary>
		private static readonly DateTime T0 = new DateTime(2024, 1, 2, 10, 0, 0);

		private static OhlcvDataPoint Bar(double minute, double open, double high, double low, double close, double volume) =>
			new OhlcvDataPoint(T0.AddMinutes(minute), open, high, low, close, volume);

		/// <summary>
		/// A flat bar with open, high, low and close all equal and volume 1, for tests where only
		/// the time and close matter.
		/// </summary>
		private static OhlcvDataPoint Bar(double minute, double close = 1) => Bar(minute, close, close, close, close, 1);

		/// <summary>Provider that answers every request with its fixed bars.</summary>
		public class MinuteBars : AbstractDataProvider<DateTime, OhlcvDataPoint, OhlcvProviderSettings>
		{
			public MinuteBars(OhlcvProviderSettings settings) : base(settings) { }

			public OhlcvDataPoint[] Bars;

			/// <summary>
			/// Ignores the requested range and returns a completed task holding every bar.
			/// </summary>
			public override CancelableTask<IDataResult<DateTime, OhlcvDataPoint>> GetData(DateTime from, DateTime to) =>
				new CancelableTask<IDataResult<DateTime, OhlcvDataPoint>>(
					Task.FromResult<IDataResult<DateTime, OhlcvDataPoint>>(new DataResult<DateTime, OhlcvDataPoint>(DataResultType.Success, Bars)),
					new CancellationTokenSource());

			public override IDisposable SubscribeForUpdates(Action<IPointUpdateData<DateTime, OhlcvDataPoint>> pointHandler) => throw new NotSupportedException();

			public override IDisposable GetDecimalDigits(DecimalDigitsHandler<DateTime> dataHandler) => throw new NotSupportedException();
		}

		private class NoTimeouts : ITimeoutProvider
		{
			/// <summary>
			/// Never calls the handler, so no request in these tests can time out.
			/// </summary>
			public bool CancelTimeout(Guid timeoutId) => true;
			public bool RequestTimeout(Guid timeoutId, TimeSpan timeout, Action<Guid> timeoutHandler) => true;
		}

		[Fact]
		public void PrintsBuildTheCurrentBarAndStartTheNextOne()
		{
			var cache = new MemoryOhlcvDataCache(TimeSpan.FromMinutes(1));
			var bar = default(OhlcvDataPoint);
			// Like HandlePrintData: a print is a one-trade bar keyed by its aligned time.
			PointChangeAction Print(int second, double price, double size, PrintDataPart part = PrintDataPart.Both)
			{
				var time = T0.AddSeconds(second);
				// The bar is keyed by the print's time aligned to its minute, while the raw time
				// is passed to the cache as well.
				bar = new OhlcvDataPoint(time.AlignPrintTime(ChartIntervals.Min1), price, price, price, price, size);
				return cache.UpdatePointInCache(ref bar, time, part);
			}

			Assert.Equal(PointChangeAction.Added, Print(10, 10, 100));
			Assert.Equal(PointChangeAction.Updated, Print(40, 12, 50));
			Assert.Equal(PointChangeAction.Updated, Print(50, 8, 10, PrintDataPart.Price));
			// Worked: open 10 from the first print, high 12, low 8, close 8 from the last print,
			// and volume 100 + 50 = 150. The third print was Price only, so its size 10 is left
			// out of the volume.
			Assert.Equal(Bar(0, 10, 12, 8, 8, 150), bar);
			// The bar keyed 10:00 falls inside a query for the first 30 seconds.
			Assert.Equal(new[] { bar }, cache.GetPointsFromCache(T0, T0.AddSeconds(30), T0, T0.AddSeconds(30), out _));

			// At 65 s the print aligns to 10:01 and starts a new bar; a print at 30 s, behind that
			// newest bar, is then ignored.
			Assert.Equal(PointChangeAction.Added, Print(65, 9, 5));
			Assert.Equal(PointChangeAction.Ignore, Print(30, 11, 1));
		}

		[Fact]
		public void CacheJoinsOverlappingIntervalsAndNamesTheMissingRange()
		{
			var cache = new MemoryOhlcvDataCache(TimeSpan.FromMinutes(1));
			// The first two intervals overlap from minute 8 to 10 and are joined into one; the
			// third leaves a gap from minute 20 to 40.
			cache.AddPoints(new StoredDataInterval<DateTime, OhlcvDataPoint>(T0, T0.AddMinutes(10), new[] { Bar(0), Bar(5), Bar(10) }));
			cache.AddPoints(new StoredDataInterval<DateTime, OhlcvDataPoint>(T0.AddMinutes(8), T0.AddMinutes(20), new[] { Bar(10, 2), Bar(15), Bar(20) }));
			cache.AddPoints(new StoredDataInterval<DateTime, OhlcvDataPoint>(T0.AddMinutes(40), T0.AddMinutes(50), new[] { Bar(45) }));

			// The later interval wins on equal X.
			Assert.Equal(new[] { Bar(5), Bar(10, 2), Bar(15) },
				cache.GetPointsFromCache(T0.AddMinutes(2), T0.AddMinutes(18), T0.AddMinutes(2), T0.AddMinutes(18), out _));

			// A query crossing the gap returns null and describes the range to fetch. The relevant
			// range runs from the joined interval's end at 20 to the next interval's start at 40,
			// and the data bounds are the stored bars on either side, at minutes 20 and 45.
			Assert.Null(cache.GetPointsFromCache(T0.AddMinutes(15), T0.AddMinutes(45), T0.AddMinutes(15), T0.AddMinutes(45), out var missing));
			Assert.Equal((T0.AddMinutes(20), T0.AddMinutes(40)), (missing.RelevantFrom, missing.RelevantTo));
			Assert.Equal((Bar(20).X, Bar(45).X), (missing.DataFrom, missing.DataTo));
		}

		[Fact]
		public void OverridingUnionKeepsTheOtherIntervalsPointsBeyondOurRange()
		{
			var ours = new StoredDataInterval<DateTime, OhlcvDataPoint>(T0, T0.AddMinutes(10), new[] { Bar(0), Bar(5), Bar(10, 3) });
			// With OverrideRelevant and prioritizeAnother false, our points win inside our range 0
			// to 10, so the bar at 10 keeps close 3. Beyond that range the other interval's bars
			// at 15 and 20 are added, and the relevant end stretches to 20.
			ours.Union(new StoredDataInterval<DateTime, OhlcvDataPoint>(T0.AddMinutes(8), T0.AddMinutes(20), new[] { Bar(10, 2), Bar(15), Bar(20) }),
				DataIntervalUnionMode.OverrideRelevant, prioritizeAnother: false);

			Assert.Equal(new[] { Bar(0), Bar(5), Bar(10, 3), Bar(15), Bar(20) }, ours.Points);
			Assert.Equal(T0.AddMinutes(20), ours.RelevantTo);
		}

		[Fact]
		public void AggregatingUplinkMergesBarsIntoLongerIntervals()
		{
			var provider = new MinuteBars(new OhlcvProviderSettings("AAPL", ChartIntervals.Min1))
			{
				Bars = new[] { Bar(3, 1, 2, 0.5, 1.5, 10), Bar(4, 1.5, 3, 1, 2, 5), Bar(5, 0, 0, 0, 0, 7), Bar(6, 2, 2.5, 1.8, 2.2, 4) }
			};
			// Asks the provider for minute bars and merges them into five-minute buckets; with
			// NoTimeouts the request can only end through RequestSatisfied.
			var uplink = new AggregatingDataProviderDataUplink<MinuteBars, OhlcvProviderSettings>(provider, new NoTimeouts(), ChartIntervals.Min5);
			var result = new TaskCompletionSource<OhlcvDataPoint[]>();
			uplink.RequestSatisfied += (s, e) => result.TrySetResult(e.GetData());

			uplink.SendRequest(new DataRequest<DateTime, OhlcvDataPoint>(T0, T0.AddMinutes(10), T0, T0.AddMinutes(10), T0, T0.AddMinutes(10)));

			// Worked: the 10:00 bucket takes open 1 from the 10:03 bar, high 3 and low 0.5 across
			// the 10:03 and 10:04 bars, close 2 from the 10:04 bar, and volume 10 + 5 = 15.
			Assert.True(result.Task.Wait(TimeSpan.FromSeconds(10)));
			// The zero bar at 10:05 is skipped; the 10:06 bar opens the 10:05 bucket.
			Assert.Equal(new[] { Bar(0, 1, 3, 0.5, 2, 15), Bar(5, 2, 2.5, 1.8, 2.2, 4) }, result.Task.Result);
		}

		[Fact]
		public void HistoryDataManagerSharesOneProviderPerTypeAndEqualSettings()
		{
			var container = new WindsorContainer();
			container.Register(Component.For<MinuteBars>().LifestyleTransient());
			// MinuteBars is transient in the container, so any sharing of providers comes from the
			// manager and not from the container lifestyle.
			var manager = new WindsorHistoryDataManager(container);

			var first = manager.GetProvider<MinuteBars>(new OhlcvProviderSettings("AAPL", ChartIntervals.Min1));
			var other = manager.GetProvider<MinuteBars>(new OhlcvProviderSettings("AAPL", ChartIntervals.Min5));

			// Equal symbol and interval give back the same instance; a different interval gets its
			// own provider carrying those settings.
			Assert.Same(first, manager.GetProvider<MinuteBars>(new OhlcvProviderSettings("AAPL", ChartIntervals.Min1)));
			Assert.NotSame(first, other);
			Assert.Equal(ChartIntervals.Min5, other.Settings.Interval);
		}
	}
}
