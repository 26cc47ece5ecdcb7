/*
 * Volume series settings combining aggregated market data and an Xy display style, with flags for
 * showing size in lots and fractional lots.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes
{
    public interface IVolumesSeriesSettings : ISettingsBindingListMember, IAggregatedMarketDataSeriesSettings, IXySeriesSettings
    {
        bool ShowSizeInLots { get; set; }
        bool ShowFractionalLots { get; set; }
    }
}
