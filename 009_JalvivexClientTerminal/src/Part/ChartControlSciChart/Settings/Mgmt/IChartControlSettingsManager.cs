/*
 * Settings manager for the chart control, observable through INotifyPropertyChanged. It exposes
 * the interval, the bar style and the pre/post-market toggle, an indicator to add, and the
 * OverrideDefaultPanels event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt.Indicators;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt
{
    public interface IChartControlSettingsManager : INotifyPropertyChanged
    {
        // ReSharper disable once IdentifierTypo
        bool CanAddIndicator { get; }

        IEnumerable<string> Tickers { get; }
        /// <summary>
        /// Ticker and Settings are set-only, so callers cannot read them back through this
        /// interface.
        /// </summary>
        string Ticker { set; }
        ChartIntervals Interval { get; set; }
        BarsDisplayStyle BarsStyle { get; set; }
        bool HidePrePostMarket { get; set; }

        event System.EventHandler<OverrideDefaultPanelsArgs> OverrideDefaultPanels;

        // ReSharper disable once IdentifierTypo
        IndicatorItem AddIndicator { get; set; }

        IChartSettingsFrontend Settings { set; }
    }
}
