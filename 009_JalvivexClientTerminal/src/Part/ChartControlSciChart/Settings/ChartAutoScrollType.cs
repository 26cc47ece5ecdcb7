/*
 * Chart auto scroll modes; None is the default value.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public enum ChartAutoScrollType
    {
        None,
        Slide,
        Include
    }
}
