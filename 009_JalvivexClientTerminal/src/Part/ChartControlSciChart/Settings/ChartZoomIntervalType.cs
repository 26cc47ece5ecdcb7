/*
 * Zoom interval kinds: bars from start or a date interval, with None as the default.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public enum ChartZoomIntervalType
    {
        None,
        BarsFromStart,
        DateInterval
    }
}
