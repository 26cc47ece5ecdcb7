/*
 * Values shared by the frontend and backend settings of the level 2 control. These are eleven
 * StorableColor entries, for stop and basic orders, the best and other bid and ask levels,
 * saturated and pale shades and a default, plus the color scheme, heat map threshold, size units,
 * lot display flags, font, font color and the show-orders flag.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface ILevel2ControlSettings
    {
        StorableColor StopOrderColor { get; set; }
        StorableColor BasicOrderColor { get; set; }
        StorableColor BestBidColor { get; set; }
        StorableColor BestAskColor { get; set; }
        StorableColor BidColor { get; set; }
        StorableColor AskColor { get; set; }
        StorableColor BidSaturatedColor { get; set; }
        StorableColor AskSaturatedColor { get; set; }
        StorableColor BidPaleColor { get; set; }
        StorableColor AskPaleColor { get; set; }
        StorableColor DefaultColor { get; set; }
        /// <summary>
        /// ColorScheme chooses among the four members of the ColorScheme enum, whose zero default
        /// is AbsoluteHeatMap.
        /// </summary>
        ColorScheme ColorScheme { get; set; }
        /// <summary>
        /// The threshold is a plain int, and this contract puts no range on it.
        /// </summary>
        int HeatMapThresHold { get; set; }
        SizeUnits SizeUnits { get; set; }
        bool ShowFractionalLots { get; set; }
        bool ShowLotPrice { get; set; }
        StorableFont Font { get; set; }
        bool ShowOrders { get; set; }
        StorableColor FontColor { get; set; }
    }
}
