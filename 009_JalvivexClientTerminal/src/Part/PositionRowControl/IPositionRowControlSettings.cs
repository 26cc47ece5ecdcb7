/*
 * Position row display options: size units plus switches for fractional lots and lot price.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;

namespace Jalvivex.ClientTerminal.Part.PositionRowControl
{
    public interface IPositionRowControlSettings
    {
        SizeUnits SizeUnits { get; set; }
        bool ShowFractionalLots { get; set; }
        bool ShowLotPrice { get; set; }
    }
}
