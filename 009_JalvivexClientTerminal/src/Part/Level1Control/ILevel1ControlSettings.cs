/*
 * Values shared by the level 1 control settings: size units, the fractional-lots flag and the
 * lot-price flag.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;

namespace Jalvivex.ClientTerminal.Part.Level1Control
{
    public interface ILevel1ControlSettings
    {
        SizeUnits SizeUnits { get; set; }
        bool ShowFractionalLots { get; set; }
        bool ShowLotPrice { get; set; }
    }
}
