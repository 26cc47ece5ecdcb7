/*
 * Holds the raw stored value and a HasValue flag for every dynamic level-2 control setting that
 * the frontend settings class resolves. Each value has a protected field whose initializer repeats
 * the frontend's fallback default, plus a plain property that only reads and writes that field.
 * The flags are auto-properties that start false and are raised by the frontend setters, not by
 * the value setters here. A value written directly to this class is therefore ignored by the
 * frontend getters until its flag is also set to true.
 */
using System.Drawing;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;
using Jalvivex.Config;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control {
    /// <summary>
    /// Names DynamicLevel2ControlSettings as the frontend type that pairs with this backend.
    /// </summary>
    [FrontendSettingsType(typeof(DynamicLevel2ControlSettings))]
    public class DynamicLevel2ControlSettingsBackend : AbstractSettingsBackend, IDynamicLevel2ControlSettingsBackend {
        /// <summary>
        /// Protected so subclasses can read or replace the starting value; the frontend ignores it
        /// while BasicFontHasValue is false and returns its own literal default instead.
        /// </summary>
        protected StorableFont basicFont = new Font("Tahoma", 10.50f, FontStyle.Regular);

        public StorableFont BasicFont {
            get {
                return basicFont;
            }
            // Only the field changes here; the matching flag is left as it was, so the frontend
            // keeps falling back to the parent or default until the flag is raised too.
            set {
                this.basicFont = value;
            }
        }

        /// <summary>
        /// Starts false, as a bool auto-property does, so a fresh backend reports no stored values
        /// and every frontend read falls through to the parent or the default.
        /// </summary>
        public bool BasicFontHasValue {
            get;
            set;
        }

        protected StorableFont orderFont = new Font("Tahoma", 10.50f, FontStyle.Bold);

        public StorableFont OrderFont {
            get {
                return orderFont;
            }
            set {
                this.orderFont = value;
            }
        }

        public bool OrderFontHasValue {
            get;
            set;
        }

        /// <summary>
        /// Each colour field below holds a StorableColor built from a System.Drawing.Color by
        /// conversion, matching the frontend's fallback literal for the same property.
        /// </summary>
        protected StorableColor textColor = Color.White;

        public StorableColor TextColor {
            get {
                return textColor;
            }
            set {
                this.textColor = value;
            }
        }

        public bool TextColorHasValue {
            get;
            set;
        }

        protected StorableColor freeAndSpreadPriceTextColor = Color.FromArgb(115, 115, 115);

        public StorableColor FreeAndSpreadPriceTextColor {
            get {
                return freeAndSpreadPriceTextColor;
            }
            set {
                this.freeAndSpreadPriceTextColor = value;
            }
        }

        public bool FreeAndSpreadPriceTextColorHasValue {
            get;
            set;
        }

        /// <summary>
        /// Three-argument FromArgb values such as this one are fully opaque.
        /// </summary>
        protected StorableColor bestAskColor = Color.FromArgb(191, 24, 8);

        public StorableColor BestAskColor {
            get {
                return bestAskColor;
            }
            set {
                this.bestAskColor = value;
            }
        }

        public bool BestAskColorHasValue {
            get;
            set;
        }

        protected StorableColor bestBidColor = Color.FromArgb(29, 136, 188);

        public StorableColor BestBidColor {
            get {
                return bestBidColor;
            }
            set {
                this.bestBidColor = value;
            }
        }

        public bool BestBidColorHasValue {
            get;
            set;
        }

        protected StorableColor askColor = Color.FromArgb(27, 6, 6);

        public StorableColor AskColor {
            get {
                return askColor;
            }
            set {
                this.askColor = value;
            }
        }

        public bool AskColorHasValue {
            get;
            set;
        }

        protected StorableColor bidColor = Color.FromArgb(13, 22, 28);

        public StorableColor BidColor {
            get {
                return bidColor;
            }
            set {
                this.bidColor = value;
            }
        }

        public bool BidColorHasValue {
            get;
            set;
        }

        /// <summary>
        /// Alpha comes first in four-argument FromArgb, so this starts at alpha 128 of 255.
        /// </summary>
        protected StorableColor highlightColor = Color.FromArgb(128, 0, 93, 140);

        public StorableColor HighlightColor {
            get {
                return highlightColor;
            }
            set {
                this.highlightColor = value;
            }
        }

        public bool HighlightColorHasValue {
            get;
            set;
        }

        protected StorableColor underDropHighlightedBorderColor = Color.Brown;

        public StorableColor UnderDropHighlightedBorderColor {
            get {
                return underDropHighlightedBorderColor;
            }
            set {
                this.underDropHighlightedBorderColor = value;
            }
        }

        public bool UnderDropHighlightedBorderColorHasValue {
            get;
            set;
        }

        /// <summary>
        /// Same starting value as freeLevelBackgroudColor, but the two fields and flags are
        /// independent.
        /// </summary>
        protected StorableColor spreadBackgroudColor = Color.FromArgb(38, 38, 38);

        public StorableColor SpreadBackgroudColor {
            get {
                return spreadBackgroudColor;
            }
            set {
                this.spreadBackgroudColor = value;
            }
        }

        public bool SpreadBackgroudColorHasValue {
            get;
            set;
        }

        protected StorableColor freeLevelBackgroudColor = Color.FromArgb(38, 38, 38);

        public StorableColor FreeLevelBackgroudColor {
            get {
                return freeLevelBackgroudColor;
            }
            set {
                this.freeLevelBackgroudColor = value;
            }
        }

        public bool FreeLevelBackgroudColorHasValue {
            get;
            set;
        }

        /// <summary>
        /// Alpha 51 of 255 on white, a faint translucent starting value.
        /// </summary>
        protected StorableColor volumeBarColor = Color.FromArgb(51, 255, 255, 255);

        public StorableColor VolumeBarColor {
            get {
                return volumeBarColor;
            }
            set {
                this.volumeBarColor = value;
            }
        }

        public bool VolumeBarColorHasValue {
            get;
            set;
        }

        protected StorableColor unrealizedAreaColor = Color.FromArgb(127, 64, 0, 130); // UnrealizedProfit/Loss area background color.

        public StorableColor UnrealizedAreaColor {
            get {
                return unrealizedAreaColor;
            }
            set {
                this.unrealizedAreaColor = value;
            }
        }

        public bool UnrealizedAreaColorHasValue {
            get;
            set;
        }

        protected StorableColor ownOrderQuoteColor = Color.FromArgb(127, 207, 203, 182);

        public StorableColor OwnOrderQuoteColor {
            get {
                return ownOrderQuoteColor;
            }
            set {
                this.ownOrderQuoteColor = value;
            }
        }

        public bool OwnOrderQuoteColorHasValue {
            get;
            set;
        }

        protected StorableColor markedPriceLevelLineColor = Color.FromArgb(70, 70, 70); // Line on Order level when mouse is over.

        public StorableColor MarkedPriceLevelLineColor {
            get {
                return markedPriceLevelLineColor;
            }
            set {
                this.markedPriceLevelLineColor = value;
            }
        }

        public bool MarkedPriceLevelLineColorHasValue {
            get;
            set;
        }

        /// <summary>
        /// Initialised to false, the same as its unset flag; only ShowPriceGridHasValue tells a
        /// stored false apart from no stored value.
        /// </summary>
        protected bool showPriceGrid = false;

        public bool ShowPriceGrid {
            get {
                return showPriceGrid;
            }
            set {
                this.showPriceGrid = value;
            }
        }

        public bool ShowPriceGridHasValue {
            get;
            set;
        }

        /// <summary>
        /// The margin fields are doubles starting at 2, 3 and 1; nothing here limits their range.
        /// </summary>
        protected double textMarginX = 2;

        public double TextMarginX {
            get {
                return textMarginX;
            }
            set {
                this.textMarginX = value;
            }
        }

        public bool TextMarginXHasValue {
            get;
            set;
        }

        protected double textMarginY = 3;

        public double TextMarginY {
            get {
                return textMarginY;
            }
            set {
                this.textMarginY = value;
            }
        }

        public bool TextMarginYHasValue {
            get;
            set;
        }

        protected double volumeBarMarginY = 1;

        public double VolumeBarMarginY {
            get {
                return volumeBarMarginY;
            }
            set {
                this.volumeBarMarginY = value;
            }
        }

        public bool VolumeBarMarginYHasValue {
            get;
            set;
        }

        /// <summary>
        /// Integer starting at 300; the property stores any int as given.
        /// </summary>
        protected int minVolumeSizeToFillAllTheSpace = 300;

        public int MinVolumeSizeToFillAllTheSpace {
            get {
                return minVolumeSizeToFillAllTheSpace;
            }
            set {
                this.minVolumeSizeToFillAllTheSpace = value;
            }
        }

        public bool MinVolumeSizeToFillAllTheSpaceHasValue {
            get;
            set;
        }

        /// <summary>
        /// Starts at 0, matching the frontend default.
        /// </summary>
        protected int autoCenteringPercents = 0;

        public int AutoCenteringPercents {
            get {
                return autoCenteringPercents;
            }
            set {
                this.autoCenteringPercents = value;
            }
        }

        /// <summary>
        /// Last flag in the class; like the others it must be set true alongside the value for the
        /// frontend to use AutoCenteringPercents.
        /// </summary>
        public bool AutoCenteringPercentsHasValue {
            get;
            set;
        }
    }
}
