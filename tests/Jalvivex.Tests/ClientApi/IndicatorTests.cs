using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientApi.Data.NewHistory.Indicators;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromOhlc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromOhlcv;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromOhlc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromOhlc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Macd;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Stoch;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Vwap;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Fwd;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Common.Utils;
using Xunit;
using static TicTacTec.TA.Library.Core;

namespace Jalvivex.Tests.ClientApi
{
	/// <summary>
	/// Indicators resolved through the history manager the way the chart asks for them: each over its
	/// parent (bars, or the close line split off the bars), on six minute bars whose values are
	/// worked out by hand in the comments.
	/// </summary>
	public class IndicatorTests
	{
		private static readonly DateTime T0 = new DateTime(2024, 1, 2, 10, 0, 0);

		//                    open high low close         typical price (H + L + C) / 3
		private static readonly double[][] Ohlc =
		{
			new double[] { 1, 2, 0, 1 },  // 1
			new double[] { 1, 4, 1, 3 },  // 8/3
			new double[] { 3, 3, 0, 2 },  // 5/3
			new double[] { 2, 5, 2, 4 },  // 11/3
			new double[] { 4, 8, 4, 6 },  // 6
			new double[] { 6, 6, 3, 5 },  // 14/3
		};

		public class BarsSettings<TPoint> : IDataProviderSettings where TPoint : IDataPoint<DateTime>
		{
			public TPoint[] Points;
			public Action<IPointUpdateData<DateTime, TPoint>> Updates;
		}

		/// <summary>Parent provider that answers with the points in its settings and hands out its update handler.</summary>
		public class Bars<TPoint> : AbstractDataProvider<DateTime, TPoint, BarsSettings<TPoint>> where TPoint : IDataPoint<DateTime>
		{
			public Bars(BarsSettings<TPoint> settings) : base(settings) { }

			public override CancelableTask<IDataResult<DateTime, TPoint>> GetData(DateTime from, DateTime to) =>
				new CancelableTask<IDataResult<DateTime, TPoint>>(
					Task.FromResult<IDataResult<DateTime, TPoint>>(new DataResult<DateTime, TPoint>(DataResultType.Success, Settings.Points)),
					new CancellationTokenSource());

			public override IDisposable SubscribeForUpdates(Action<IPointUpdateData<DateTime, TPoint>> pointHandler)
			{
				Settings.Updates = pointHandler;
				return null;
			}

			public override IDisposable GetDecimalDigits(DecimalDigitsHandler<DateTime> dataHandler) => throw new NotSupportedException();
		}

		private readonly IHistoryDataManager manager;
		private readonly BarsSettings<OhlcDataPoint> bars;
		private readonly IDataProviderParameters ohlc, close;

		public IndicatorTests()
		{
			var container = new WindsorContainer();
			container.Register(Component.For<IWindsorContainer>().Instance(container),
				Component.For<IHistoryDataManager>().ImplementedBy<WindsorHistoryDataManager>(),
				Component.For(typeof(Bars<>)).LifestyleTransient(),
				Component.For<ClosePriceDataProvider>().LifestyleTransient());
			// As the client installer does: every listed indicator and the lines its metadata splits it into, over DateTime.
			foreach (var type in IndicatorRegistry.IndicatorTypes)
			{
				var metadata = IndicatorMetadata.GetMetadata(type);
				var lines = metadata.CanBeTransformed ? metadata.GetTransformers(typeof(object)).Select(t => t.ProviderType) : Type.EmptyTypes;
				foreach (var t in lines.Append(type))
					container.Register(Component.For(t.IsGenericTypeDefinition ? t.MakeGenericType(typeof(DateTime)) : t).LifestyleTransient());
			}
			manager = container.Resolve<IHistoryDataManager>();
			bars = new BarsSettings<OhlcDataPoint> { Points = Ohlc.Select((b, i) => new OhlcDataPoint(T0.AddMinutes(i), b[0], b[1], b[2], b[3])).ToArray() };
			ohlc = new ParentDataProviderSettings(typeof(Bars<OhlcDataPoint>), bars);
			close = new ParentDataProviderSettings(typeof(ClosePriceDataProvider), new ParentDataProviderSettings(ohlc));
		}

		private IDataProvider<DateTime, TPoint> Provider<TPoint>(Type type, IDataProviderParameters parent, params (string Key, object Value)[] settings) where TPoint : IDataPoint<DateTime>
		{
			var providerSettings = type.IsAssignableToGenericType(typeof(IndicatorDataProvider<,,,,>))
				? new IndicatorDataProviderSettings(SettingsOf(settings), parent)
				: new ParentDataProviderSettings(parent);
			return (IDataProvider<DateTime, TPoint>)manager.GetProvider(new DataProviderParameters(type, providerSettings));
		}

		private static TPoint[] Points<TPoint>(IDataProvider<DateTime, TPoint> provider) where TPoint : IDataPoint<DateTime> =>
			provider.GetData(T0, T0.AddMinutes(5)).Task.Result.Data.ToArray();

		private double[] Line(Type type, IDataProviderParameters parent, params (string, object)[] settings) =>
			Points(Provider<SingleIndicatorDataPoint<DateTime>>(type, parent, settings)).Select(p => p.Indicator).ToArray();

		/// <summary>One line of a multi-line indicator over the parent, read through the line's provider.</summary>
		private double[] Split(Type indicator, IDataProviderParameters parent, Type line, params (string, object)[] settings) =>
			Line(line, new DataProviderParameters(indicator, new IndicatorDataProviderSettings(SettingsOf(settings), parent)));

		private static SettingsDictionary SettingsOf((string Key, object Value)[] settings)
		{
			var dictionary = new SettingsDictionary();
			foreach (var (key, value) in settings)
				dictionary[key] = value;
			return dictionary;
		}

		private static void Equal(double[] expected, double[] actual)
		{
			Assert.Equal(expected.Length, actual.Length);
			for (int i = 0; i < expected.Length; i++)
				Assert.Equal(expected[i], actual[i], 9);
		}

		private const string Periods = IndicatorMetadata.ParameterTimePeriodsKey;

		[Fact]
		public void MovingAveragesOfTheCloseFollowLiveBars()
		{
			// Closes 1 3 2 4 6 5, three periods.
			Equal(new double[] { 1, 3, 2, 4, 6, 5 }, Line(typeof(ClosePriceDataProvider), ohlc));
			var sma = Provider<SingleIndicatorDataPoint<DateTime>>(typeof(SmaIndicatorDataProvider<DateTime>), close, (Periods, 3));
			Equal(new double[] { 2, 3, 4, 5 }, Points(sma).Select(p => p.Indicator).ToArray());
			// Weights 1 2 3 over 6: (1 + 6 + 6) / 6 ...
			Equal(new[] { 13 / 6.0, 19 / 6.0, 28 / 6.0, 31 / 6.0 }, Line(typeof(WmaIndicatorDataProvider<DateTime>), close, (Periods, 3)));
			// Seeded with the first SMA (2), then halfway to each close: 3, 4.5, 4.75.
			Equal(new[] { 2, 3, 4.5, 4.75 }, Line(typeof(EmaIndicatorDataProvider<DateTime>), close, (Periods, 3)));
			// EMA of that EMA seeded with (2 + 3 + 4.5) / 3 = 19/6, then 95/24; DEMA = 2 EMA - EMA(EMA).
			Equal(new[] { 9 - 19 / 6.0, 9.5 - 95 / 24.0 }, Line(typeof(DemaIndicatorDataProvider<DateTime>), close, (Periods, 3)));
			// From the previous close 2; the efficiency is 3/5 each time (a move of 3 over a path of 5), so the factor is
			// (3/5 * (2/3 - 2/31) + 2/31) squared.
			double sc = Math.Pow(0.6 * (2 / 3.0 - 2 / 31.0) + 2 / 31.0, 2), k3 = 2 + sc * 2, k4 = k3 + sc * (6 - k3), k5 = k4 + sc * (5 - k4);
			Equal(new[] { k3, k4, k5 }, Line(typeof(KamaIndicatorDataProvider<DateTime>), close, (Periods, 3)));

			// A new bar closing at 8 moves the average to (6 + 5 + 8) / 3; a tick that changes it to 11 gives (6 + 5 + 11) / 3.
			double last = 0;
			sma.SubscribeForUpdates(u => last = u.DataPoint.Indicator);
			bars.Updates(new ForwardedPointUpdateData<DateTime, OhlcDataPoint>(new OhlcDataPoint(T0.AddMinutes(6), 5, 8, 5, 8), PointChangeAction.Added));
			Assert.Equal(19 / 3.0, last, 9);
			bars.Updates(new ForwardedPointUpdateData<DateTime, OhlcDataPoint>(new OhlcDataPoint(T0.AddMinutes(6), 5, 11, 5, 11), PointChangeAction.Updated));
			Assert.Equal(22 / 3.0, last, 9);
		}

		[Fact]
		public void RangeAndSpreadOfTheClose()
		{
			Equal(new double[] { 3, 4, 6, 6 }, Line(typeof(MaxIndicatorDataProvider<DateTime>), close, (Periods, 3)));
			Equal(new double[] { 1, 2, 2, 4 }, Line(typeof(MinIndicatorDataProvider<DateTime>), close, (Periods, 3)));
			Equal(new double[] { 3, 3, 3 }, Line(typeof(MomIndicatorDataProvider<DateTime>), close, (Periods, 3)));
			// Windows 1 3 2, 3 2 4, 2 4 6, 4 6 5 about their means 2, 3, 4, 5.
			Equal(new[] { 2 / 3.0, 2 / 3.0, 8 / 3.0, 2 / 3.0 }, Line(typeof(VarIndicatorDataProvider<DateTime>), close, (Periods, 3)));
			Equal(new[] { 2 / 3.0, 2 / 3.0, 8 / 3.0, 2 / 3.0 }.Select(v => 2 * Math.Sqrt(v)).ToArray(),
				Line(typeof(StdDevIndicatorDataProvider<DateTime>), close, (Periods, 3), ("Multiplier", 2.0)));
		}

		[Fact]
		public void Oscillators()
		{
			// Changes +2 -1 +2 +2 -1: average gain 4/3 and loss 1/3, then Wilder-smoothed to 14/9 and 2/9, 28/27 and 13/27.
			Equal(new[] { 80, 87.5, 2800 / 41.0 }, Line(typeof(RsiIndicatorDataProvider<DateTime>), close, (Periods, 3)));

			// EMA(2) from 2.5: 3.5, 31/6, 91/18; EMA(3) from 2: 3, 4.5, 4.75; MACD 1/2, 1/2, 2/3, 11/36; signal EMA(2) from 1/2.
			var macd = typeof(MacdIndicatorDataProvider<DateTime>);
			var macdSettings = new (string, object)[] { ("FastPeriods", 2), ("SlowPeriods", 3), ("SignalPeriods", 2) };
			Equal(new[] { 0.5, 2 / 3.0, 11 / 36.0 }, Split(macd, close, typeof(MacdIndDataProvider<DateTime>), macdSettings));
			Equal(new[] { 0.5, 11 / 18.0, 11 / 27.0 }, Split(macd, close, typeof(MacdSignalDataProvider<DateTime>), macdSettings));
			Equal(new[] { 0, 1 / 18.0, -11 / 108.0 }, Split(macd, close, typeof(MacdHistogramDataProvider<DateTime>), macdSettings));

			// Fast %K over three bars: 50, 80, 75, 50; slow %K its 2-bar mean 65, 77.5, 62.5; slow %D 71.25, 70.
			var stoch = new (string, object)[] { (StochIndicatorMetadata.FastKPeriodsKey, 3), (StochIndicatorMetadata.SlowKPeriodsKey, 2), (StochIndicatorMetadata.SlowKMaTypeKey, MAType.Sma),
				(StochIndicatorMetadata.SlowDPeriodsKey, 2), (StochIndicatorMetadata.SlowDMaTypeKey, MAType.Sma) };
			Equal(new[] { 77.5, 62.5 }, Split(typeof(StochIndicatorDataProvider), ohlc, typeof(StochSlowKDataProvider), stoch));
			Equal(new[] { 71.25, 70 }, Split(typeof(StochIndicatorDataProvider), ohlc, typeof(StochSlowDDataProvider), stoch));

			// Typical prices 1, 8/3, 5/3 average 16/9 with mean deviation 16/27: (5/3 - 16/9) / (0.015 * 16/27) = -12.5.
			Equal(new[] { -12.5, 100, 100, -100 / 11.0 }, Line(typeof(CciIndicatorDataProvider), ohlc, (Periods, 3)));
		}

		[Fact]
		public void RangesAndTrendOfTheBars()
		{
			Equal(new[] { 1, 9 / 4.0, 8 / 4.0, 13 / 4.0, 22 / 4.0, 20 / 4.0 }, Line(typeof(AvgPriceIndicatorDataProvider), ohlc));
			Equal(new double[] { 3, 3, 3, 4, 3 }, Line(typeof(TrIndicatorDataProvider), ohlc));
			// Mean of the first three ranges, then (ATR * 2 + range) / 3.
			Equal(new[] { 3, 10 / 3.0, 29 / 9.0 }, Line(typeof(AtrIndicatorDataProvider), ohlc, (Periods, 3)));
			// +DM 2 0 2 3 0 and -DM 0 1 0 0 1: sums over two bars, then s - s/3 + dm: +10/3 -2/3, +47/9 -4/9, +94/27 -35/27.
			var dx = new[] { 100 * 8 / 12.0, 100 * 43 / 51.0, 100 * 59 / 129.0 };
			Equal(dx, Line(typeof(DxIndicatorDataProvider), ohlc, (Periods, 3)));
			Equal(new[] { dx.Average() }, Line(typeof(AdxIndicatorDataProvider), ohlc, (Periods, 3)));
			// Long from the first low 0 towards 4; the low 0 breaks it (short from 4), the high 5 breaks that (long from 0,
			// held at the lows), the new high 8 raises the factor to 0.2: 0 + 0.2 * 8.
			Equal(new[] { 0, 4, 0, 0, 1.6 }, Line(typeof(SarIndicatorDataProvider), ohlc,
				(SarIndicatorDataProvider.AccelerationKey, 0.1), (SarIndicatorDataProvider.MaximumKey, 0.2)));
		}

		[Fact]
		public void VwapAndItsBandsRestartEveryFiveMinutes()
		{
			var volumeBars = new BarsSettings<OhlcvDataPoint> { Points = bars.Points.Select(p => new OhlcvDataPoint(p.X, p.Open, p.High, p.Low, p.Close, 3)).ToArray() };
			double[] Band(Type line) => Split(typeof(VwapIndicatorDataProvider), new ParentDataProviderSettings(typeof(Bars<OhlcvDataPoint>), volumeBars), line,
				(VwapIndicatorMetadata.NumDevUpKey, 1), (VwapIndicatorMetadata.NumDevDownKey, 2), (VwapIndicatorMetadata.TimePeriodKey, VwapIntervals.Min5));

			// Equal volumes: the running mean of the typical prices, (1 + 8/3) / 2 = 11/6 with deviation 5/6; minute 5 starts over at 14/3.
			var middle = Band(typeof(VwapMiddleIndicatorDataProvider));
			Equal(new[] { 1, 11 / 6.0, 16 / 9.0, 9 / 4.0, 3, 14 / 3.0 }, middle);
			double[] upper = Band(typeof(VwapUpperLineDataProvider)), lower = Band(typeof(VwapLowerLineDataProvider));
			Equal(new[] { 1, 16 / 6.0, 14 / 3.0 }, new[] { upper[0], upper[1], upper[5] });
			Equal(new[] { 1, 1 / 6.0, 14 / 3.0 }, new[] { lower[0], lower[1], lower[5] });
		}

		[Fact]
		public void VwapOfHalfMinuteBarsRestartsOnlyOnceInTheMarkMinute()
		{
			// Bars every 30 seconds from 10:00:00: only the first starts the five-minute block, so all six average together.
			var halfMinuteBars = new BarsSettings<OhlcvDataPoint> { Points = bars.Points.Select((p, i) => new OhlcvDataPoint(T0.AddSeconds(30 * i), p.Open, p.High, p.Low, p.Close, 3)).ToArray() };
			var middle = Split(typeof(VwapIndicatorDataProvider), new ParentDataProviderSettings(typeof(Bars<OhlcvDataPoint>), halfMinuteBars), typeof(VwapMiddleIndicatorDataProvider),
				(VwapIndicatorMetadata.NumDevUpKey, 1), (VwapIndicatorMetadata.NumDevDownKey, 2), (VwapIndicatorMetadata.TimePeriodKey, VwapIntervals.Min5));
			Equal(new[] { 1, 11 / 6.0, 16 / 9.0, 9 / 4.0, 3, 59 / 18.0 }, middle);
		}
	}
}
