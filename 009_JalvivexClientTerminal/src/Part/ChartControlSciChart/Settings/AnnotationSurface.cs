/*
 * Where an annotation is drawn; AboveChart is the default value.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public enum AnnotationSurface
    {
        AboveChart,
        BelowChart,
        YAxis
    }
}
