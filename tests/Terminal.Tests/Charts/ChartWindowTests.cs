/*
 * Every test gets a new settings frontend and manager, because xUnit builds the class again for
 * each test. The constructor hands the manager a presenter with a fixed clock, then the settings,
 * then the ticker. The tests then read the bars series in panel 0 and the volume series in panel
 * 1, and compare them with what the manager's interval and bar style properties report.
 */
using System;
using System.Linq;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Charts
{
    /// <summary>
    /// The chart window's interval and bar style boxes read and set the chart's settings manager, which
    /// the chart's view model makes: on a ticker it builds the default panels, and a choice goes to the
    /// series and into the chart settings.
    /// </summary>
    public class ChartWindowTests
    {
        /// <summary>
        /// The backend is wrapped into its frontend and cast to the chart frontend; the tests
        /// inspect this same object through Panels, DefaultInterval and DefaultBarsStyle.
        /// </summary>
        private readonly IChartSettingsFrontend settings = (IChartSettingsFrontend)new ChartSettingsBackend { PersistId = "Chart" }.WrapBackend();
        private readonly ChartControlSettingsManager manager = ChartControlSettingsManager.Create(null);

        public ChartWindowTests()
        {
            // The fake presenter below hands out this time service, which always answers 2 Jan
            // 2024 10:00.
            var time = Fake<ITimeService>(i => new DateTime(2024, 1, 2, 10, 0, 0));
            manager.Presenter = Fake<IChartControlPresenter>(i => time);
            manager.Settings = settings;
            // The ticker is set last, after Presenter and Settings. The tests rely on panels 0 and
            // 1 being present once it is set.
            manager.Ticker = "AAA";
        }

        [Fact]
        public void IntervalAndBarStyleBoxesSetTheSeriesAndTheChartSettings()
        {
            // Single throws if a default panel holds more than one series, so these casts also
            // check the panel layout.
            var bars = (BarsSeriesSettings)settings.Panels[0].Series.Single();
            var volumes = (IAggregatedMarketDataSeriesSettings)settings.Panels[1].Series.Single();
            // Before any choice the boxes show one-minute candles.
            Assert.Equal((ChartIntervals.Min1, BarsDisplayStyle.Candle), (manager.Interval, manager.BarsStyle));

            manager.Interval = ChartIntervals.Day;
            manager.BarsStyle = BarsDisplayStyle.Mountain;

            // A single interval choice reaches both panels' series and the settings' default.
            Assert.Equal((ChartIntervals.Day, ChartIntervals.Day, ChartIntervals.Day), (bars.Interval, volumes.Interval, settings.DefaultInterval));
            // a day chart loads about 1003 days back
            Assert.InRange((DateTime.Now - bars.DataFrom).TotalDays, 1002, 1004);
            // Only the bars series and the default take the style; the volume series is not
            // checked for it.
            Assert.Equal((BarsDisplayStyle.Mountain, BarsDisplayStyle.Mountain), (bars.DisplayStyle, settings.DefaultBarsStyle));
        }

        [Fact]
        public void TheIntervalBoxShowsTheSeriesIntervalOnlyWhileAllSeriesShareIt()
        {
            ((BarsSeriesSettings)settings.Panels[0].Series.Single()).Interval = ChartIntervals.Hour;
            // With bars at Hour and volumes still at Min1, the box keeps showing Min1.
            Assert.Equal(ChartIntervals.Min1, manager.Interval);

            ((IAggregatedMarketDataSeriesSettings)settings.Panels[1].Series.Single()).Interval = ChartIntervals.Hour;
            Assert.Equal(ChartIntervals.Hour, manager.Interval);
        }

        [Fact]
        public void SettingsAppliedAgainAreFollowedOnce()
        {
            // The same settings object is assigned a second time. The next two asserts show that
            // one interval change still reaches the series and that the ticker list holds "AAA"
            // once.
            manager.Settings = settings;
            manager.Interval = ChartIntervals.Day;

            Assert.Equal(ChartIntervals.Day, ((BarsSeriesSettings)settings.Panels[0].Series.Single()).Interval);
            Assert.Equal(new[] { "AAA" }, manager.Tickers);
        }
    }
}
