/*
 * The chart's mouse modes, with explicit values 0 to 3.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View
{
    public enum ChartMouseInteractionMode
    {
        Zoom=0,
        Pan=1,
        Select=2,
        Annotation=3,
    }
}
