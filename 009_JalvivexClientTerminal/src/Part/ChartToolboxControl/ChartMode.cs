/*
 * Chart interaction modes; Undefined is 0, so an unset field reads as Undefined.
 */
namespace Jalvivex.ClientTerminal.Part.ChartToolboxControl
{
    public enum ChartMode
    {
        Undefined,
        Select,
        Zoom,
        Pan,
        AddLine,
        AddLineArrow,
        AddBox,
        AddHorizontalLine
    }
}
