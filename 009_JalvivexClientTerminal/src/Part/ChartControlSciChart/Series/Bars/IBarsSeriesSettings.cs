/*
 * Settings for a bars series that can sit in a settings binding list. On top of the aggregated
 * market data series settings, it adds a display style, down line and fill colors, a lot price
 * flag and three execution marker flags.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars
{
    public interface IBarsSeriesSettings : ISettingsBindingListMember, IAggregatedMarketDataSeriesSettings
    {
        BarsDisplayStyle DisplayStyle { get; set; }
        StorableColor DownLineColor { get; set; }
        StorableColor DownFillColor { get; set; }
        bool ShowLotPrice { get; set; }
        bool ShowExecutionMarkers { get; set; }
        bool AlignExecutionMarkersToBarTime { get; set; }
        bool AlignExecutionMarkersToBarPrices { get; set; }
    }

    public enum BarsDisplayStyle
    {
        [UniversalDisplayName]
        Bar,
        [UniversalDisplayName]
        Candle,
        [UniversalDisplayName]
        Linear,
        [UniversalDisplayName]
        Mountain,
        /// <summary>
        /// DigitalLine and DigitalMountain have display names but are Browsable(false), so property
        /// grids that honor that attribute hide them.
        /// </summary>
        [UniversalDisplayName("Digital line")]
        [Browsable(false)]
        DigitalLine,
        [UniversalDisplayName("Digital mountain")]
        [Browsable(false)]
        DigitalMountain
    }
}
