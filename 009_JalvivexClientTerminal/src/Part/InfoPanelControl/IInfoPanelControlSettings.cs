/*
 * Values shared by the info panel settings: the size units and the fractional-lots flag.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    public interface IInfoPanelControlSettings
    {
        SizeUnits SizeUnits { get; set; }
        bool ShowFractionalLots { get; set; }
    }
}
