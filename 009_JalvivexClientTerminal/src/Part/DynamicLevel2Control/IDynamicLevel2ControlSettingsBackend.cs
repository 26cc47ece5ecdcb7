/*
 * Backend settings for level 2. They hold one HasValue flag for each of the twenty-two shared
 * settings, each named after the property it tracks and kept apart from the value itself.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IDynamicLevel2ControlSettingsBackend : IDynamicLevel2ControlSettings, ISettingsBackend
    {
        /// <summary>
        /// The font and color flags come first, in the same order as the properties of the shared
        /// interface.
        /// </summary>
        bool BasicFontHasValue { get; set; }
        bool OrderFontHasValue { get; set; }
        bool TextColorHasValue { get; set; }
        bool FreeAndSpreadPriceTextColorHasValue { get; set; }
        bool BestAskColorHasValue { get; set; }
        bool BestBidColorHasValue { get; set; }
        bool AskColorHasValue { get; set; }
        bool BidColorHasValue { get; set; }
        bool HighlightColorHasValue { get; set; }
        bool UnderDropHighlightedBorderColorHasValue { get; set; }
        bool SpreadBackgroudColorHasValue { get; set; }
        bool FreeLevelBackgroudColorHasValue { get; set; }
        bool VolumeBarColorHasValue { get; set; }
        bool UnrealizedAreaColorHasValue { get; set; }
        bool OwnOrderQuoteColorHasValue { get; set; }
        bool MarkedPriceLevelLineColorHasValue { get; set; }

        /// <summary>
        /// The grid, margin and sizing flags follow, again in the shared property order.
        /// </summary>
        bool ShowPriceGridHasValue { get; set; }
        bool TextMarginXHasValue { get; set; }
        bool TextMarginYHasValue { get; set; }
        bool VolumeBarMarginYHasValue { get; set; }
		/// <summary>
		/// These last two flags track the int settings, MinVolumeSizeToFillAllTheSpace and
		/// AutoCenteringPercents.
		/// </summary>
		bool MinVolumeSizeToFillAllTheSpaceHasValue { get; set; }
		bool AutoCenteringPercentsHasValue { get; set; }
    }
}
