using System;
using System.Linq;
using System.Reflection;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromOhlc;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt.Indicators;
using Jalvivex.Common.Time;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Charts
{
    public class StochIndicatorPanelTests
    {
        /// <summary>
        /// The indicator picker's Stoch opens one panel under the chart holding both its slow K and slow D lines.
        /// The picker's setter queues its reset on the WPF dispatcher, so the manager's adding step is called itself.
        /// </summary>
        [Fact]
        public void StochAddsOnePanelWithSlowKAndSlowD()
        {
            var settings = (IChartSettingsFrontend)new ChartSettingsBackend { PersistId = "Chart" }.WrapBackend();
            var manager = ChartControlSettingsManager.Create(null);
            var time = Fake<ITimeService>(i => new DateTime(2024, 1, 2, 10, 0, 0));
            manager.Presenter = Fake<IChartControlPresenter>(i => time);
            manager.Settings = settings;
            manager.Ticker = "AAA";

            typeof(ChartControlSettingsManager).GetMethod("AddIndicatorItem", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(manager, new object[] { new IndicatorItem(typeof(StochIndicatorDataProvider)) });

            Assert.Equal(3, settings.Panels.Count);
            Assert.Equal(new[] { "StochSlowKDataProvider", "StochSlowDDataProvider" },
                settings.Panels[2].Series.Select(s => ((IIndicatorSeriesSettings)s).IndicatorType.Name));
        }
    }
}
