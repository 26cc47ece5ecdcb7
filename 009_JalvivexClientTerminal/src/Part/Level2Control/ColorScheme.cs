/*
 * Color schemes of the level 2 control. AbsoluteHeatMap is member 0 and so is the default, and
 * SimpleScheme has the display name string "Simple".
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public enum ColorScheme
    {
        [UniversalDisplayName("Absolute heat map")]
        AbsoluteHeatMap,
        [UniversalDisplayName("Relative heat map")]
        RelativeHeatMap,
        [UniversalDisplayName("Price levels")]
        PriceLevels,
        [UniversalDisplayName("Simple")]
        SimpleScheme,
    }
}
