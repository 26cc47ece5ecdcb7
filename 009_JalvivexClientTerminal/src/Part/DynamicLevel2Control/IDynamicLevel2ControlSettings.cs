/*
 * Appearance and layout settings for the dynamic level 2 control. There are two fonts, fourteen
 * colors, a price grid toggle, three double margins and two int sizing values.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IDynamicLevel2ControlSettings
    {
        StorableFont BasicFont { get; set; }
        StorableFont OrderFont { get; set; }
        StorableColor TextColor { get; set; }
        StorableColor FreeAndSpreadPriceTextColor { get; set; }
        StorableColor BestAskColor { get; set; }
        StorableColor BestBidColor { get; set; }
        /// <summary>
        /// Best ask and best bid get colors separate from the other ask and bid levels.
        /// </summary>
        StorableColor AskColor { get; set; }
        StorableColor BidColor { get; set; }
        StorableColor HighlightColor { get; set; }
        StorableColor UnderDropHighlightedBorderColor { get; set; }
        StorableColor SpreadBackgroudColor { get; set; }
        StorableColor FreeLevelBackgroudColor { get; set; }
        StorableColor VolumeBarColor { get; set; }
        StorableColor UnrealizedAreaColor { get; set; }
        StorableColor OwnOrderQuoteColor { get; set; }
        StorableColor MarkedPriceLevelLineColor { get; set; }

        bool ShowPriceGrid { get; set; }

        /// <summary>
        /// The margins are doubles, unlike the two int sizing settings that follow.
        /// </summary>
        double TextMarginX { get; set; }
        double TextMarginY { get; set; }
        double VolumeBarMarginY { get; set; }
        int MinVolumeSizeToFillAllTheSpace { get; set; }
        /// <summary>
        /// Held as an int, so the percentage can have no fractional part.
        /// </summary>
        int AutoCenteringPercents { get; set; }
    }
}
