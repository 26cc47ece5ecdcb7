/*
 * Tooltip placement choices, each tagged with a UniversalDisplayName whose text equals its member
 * name.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartTooltipControl
{
    public enum ChartTooltipPosition
    {
        [UniversalDisplayName("TopLeft")] TopLeft,
        [UniversalDisplayName("MousePosition")] MousePosition,
        [UniversalDisplayName("Hide")] Hide
    }
}
