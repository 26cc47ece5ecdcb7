/*
 * Coordinate modes for annotations; Absolute comes first and so is the default value.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public enum AnnotationCoordinates
    {
        Absolute,
        Relative,
        RelativeX,
        RelativeY
    }
}
