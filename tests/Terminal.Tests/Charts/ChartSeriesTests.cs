/*
 * Checks how chart series settings turn into history requests and indicator queries. Bars, a
 * close-price indicator over them and a three-period SMA over the close form a chain through
 * ParentSettings. The first test resolves the SMA provider through a Windsor-backed history
 * manager and computes it from a stub bar history. The second follows the same chain with
 * IndicatorSeriesInfoProvider as parents and parameters change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Xunit;

namespace Terminal.Tests.Charts
{
    /// <summary>
    /// Series as the chart's providers describe them from their settings: bars of the series'
    /// ticker and interval, and an indicator over the close of those bars, both read through the
    /// history manager.
    /// </summary>
    public class ChartSeriesTests
    {
        /// <summary>
        /// Time of the first stub bar; the following bars are one minute apart.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 1, 2, 10, 0, 0);

        /// <summary>History of the chart's bars: closes 1 3 2 4 6 5, whatever the settings; it keeps the settings it was asked with.</summary>
        public class History : AbstractDataProvider<DateTime, OhlcDataPoint, OhlcProviderSettings>, IOhlcDataProvider
        {
            /// <summary>
            /// The list is static, so it collects settings from every History built; the lock
            /// guards it against concurrent construction. In this class only the first test builds
            /// History instances, which Assert.Single relies on.
            /// </summary>
            public static readonly List<OhlcProviderSettings> Requests = new List<OhlcProviderSettings>();

            public History(OhlcProviderSettings settings) : base(settings) { lock (Requests) Requests.Add(settings); }

            /// <summary>
            /// Ignores from and to, and returns the six bars starting at T0, each with open, high,
            /// low and close equal.
            /// </summary>
            public override CancelableTask<IDataResult<DateTime, OhlcDataPoint>> GetData(DateTime from, DateTime to) =>
                new CancelableTask<IDataResult<DateTime, OhlcDataPoint>>(Task.FromResult<IDataResult<DateTime, OhlcDataPoint>>(
                    new DataResult<DateTime, OhlcDataPoint>(DataResultType.Success,
                        new double[] { 1, 3, 2, 4, 6, 5 }.Select((c, i) => new OhlcDataPoint(T0.AddMinutes(i), c, c, c, c)).ToArray())),
                    new CancellationTokenSource());

            public override IDisposable SubscribeForUpdates(Action<IPointUpdateData<DateTime, OhlcDataPoint>> pointHandler) => null;

            public override IDisposable GetDecimalDigits(DecimalDigitsHandler<DateTime> dataHandler) => throw new NotSupportedException();
        }

        private readonly BarsSeriesSettings bars = new BarsSeriesSettings { Ticker = "AAA", Interval = ChartIntervals.Min5 };
        /// <summary>
        /// These are assigned in the constructor because they refer to other instance fields, which
        /// field initializers cannot do. xUnit builds a new instance per test, so the second test's
        /// changes to them do not reach the first.
        /// </summary>
        private readonly IndicatorSeriesSettings close;
        private readonly IndicatorSeriesSettings sma;

        public ChartSeriesTests()
        {
            close = new IndicatorSeriesSettings { IndicatorType = typeof(ClosePriceDataProvider), ParentSettings = bars };
            sma = new IndicatorSeriesSettings
            {
                IndicatorType = typeof(SmaIndicatorDataProvider<DateTime>),
                IndicatorParameters = new Dictionary<string, object> { { IndicatorMetadata.ParameterTimePeriodsKey, 3 } },
                ParentSettings = close,
            };
        }

        [Fact]
        public async Task IndicatorOverTheCloseOfTheBarsIsComputedFromTheBarsHistory()
        {
            var container = new WindsorContainer();
            // The container registers itself as IWindsorContainer, and the providers are
            // transient, so each resolve builds a new instance.
            container.Register(Component.For<IWindsorContainer>().Instance(container),
                Component.For<IHistoryDataManager>().ImplementedBy<WindsorHistoryDataManager>(),
                Component.For<IOhlcDataProvider>().ImplementedBy<History>().LifestyleTransient(),
                Component.For<ClosePriceDataProvider>().LifestyleTransient(),
                Component.For<SmaIndicatorDataProvider<DateTime>>().LifestyleTransient());
            var manager = container.Resolve<IHistoryDataManager>();
            var series = new SeriesProviderAggregator();
            // Only construction matters here: the providers are given the aggregator and the
            // manager, every other dependency is null, and their references are dropped.
            new BarsSeriesProvider(series, manager, null, null, null, null, null, null, null, null, null);
            new IndicatorSeriesProvider(series, manager, null, series, null, null);

            // The aggregator turns the SMA settings into provider parameters, and the manager
            // returns the provider for them, which reaches the bar history through the close
            // indicator.
            var provider = (IDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>>)manager.GetProvider(series.GetDataProviderParameters(sma));
            var points = (await provider.GetData(T0, T0.AddMinutes(5)).Task).Data.ToArray();

            // Three-bar means of the closes.
            Assert.Equal(new double[] { 2, 3, 4, 5 }, points.Select(p => p.Indicator));
            // Means of 1 3 2, 3 2 4, 2 4 6 and 4 6 5 give 2, 3, 4 and 5. The first mean needs
            // three bars, so it sits at the third bar, T0 plus two minutes.
            Assert.Equal(T0.AddMinutes(2), points[0].X);
            // The one History built carries the bars' ticker and interval.
            var request = Assert.Single(History.Requests);
            Assert.Equal("AAA", request.Ticker);
            Assert.Equal(ChartIntervals.Min5, request.Interval);
        }

        [Fact]
        public void IndicatorQueriesFollowTheMarketDataAtTheRootOfItsParents()
        {
            // Ticker and interval are read through the SMA's parents down to the bars at the root.
            var info = new IndicatorSeriesInfoProvider(sma);
            int chainChanges = 0, parameterChanges = 0;
            info.ChainChanged += (s, e) => chainChanges++;
            info.IndicatorParametersChanged += (s, e) => parameterChanges++;
            Assert.Equal("AAA", info.Ticker);
            Assert.Equal(ChartIntervals.Min5, info.Interval);

            // Replacing close's parent changes the root the queries read and counts as one chain
            // change.
            close.ParentSettings = new BarsSeriesSettings { Ticker = "BBB", Interval = ChartIntervals.Day };
            close.IndicatorParameters = new Dictionary<string, object>();
            sma.IndicatorParameters = new Dictionary<string, object>();

            Assert.Equal("BBB", info.Ticker);
            Assert.Equal(ChartIntervals.Day, info.Interval);
            Assert.Equal(1, chainChanges);
            // Only the parameters of an indicator it reads count; its own are the series' business.
            Assert.Equal(1, parameterChanges);
            // The old bars are no longer in the chain, so changing their ticker leaves the info at
            // BBB.
            bars.Ticker = "CCC";
            Assert.Equal("BBB", info.Ticker);
        }
    }
}
