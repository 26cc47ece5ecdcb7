/*
 * Resolves each visual setting of the dynamic level-2 control through a three-step chain: the
 * value stored in the backend, then the parent settings object, then a fixed default. Every
 * property follows the same pattern. The getter returns the backend value only when its matching
 * HasValue flag is true. Otherwise it asks the parent, which runs the same chain on its own
 * backend, and if no parent is set it returns a literal default. Each setter writes the backend
 * value and raises the flag, so a value assigned at one level hides every ancestor's value for
 * that property.
 */
using System.Drawing;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control {
    /// <summary>
    /// Castle class proxies intercept only virtual members, so every property below stays virtual
    /// to remain visible to the interceptor named here.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class DynamicLevel2ControlSettings : AbstractSettings, IDynamicLevel2ControlSettingsFrontend {
        /// <summary>
        /// Same object handed to the base constructor, kept with its concrete type so the getters
        /// can read the per-property values and HasValue flags directly.
        /// </summary>
        private readonly DynamicLevel2ControlSettingsBackend backend;

        /// <summary>
        /// The backend is shared with the base class, so writes through either path land in the
        /// same storage.
        /// </summary>
        public DynamicLevel2ControlSettings(DynamicLevel2ControlSettingsBackend backend) : base(backend) {
            this.backend = backend;
        }

        /// <summary>
        /// Typed copy of Parent, filled only by the Parent setter; while it is null, each getter
        /// skips straight from the backend to its built-in default.
        /// </summary>
        private IDynamicLevel2ControlSettingsFrontend parent;

        /// <summary>
        /// The getter defers to the base, while the setter also keeps the typed parent field in
        /// step, so the two can only differ if the base Parent is changed some other way.
        /// </summary>
        public override ISettings Parent {
            get {
                return base.Parent;
            }
            set {
                // Because `is` is false for null, assigning null also throws, so once a parent is
                // attached it cannot be cleared through this setter.
                if (!(value is IDynamicLevel2ControlSettingsFrontend)) {
                    throw new System.InvalidOperationException("Parent for " + GetType().Name + " must implement IDynamicLevel2ControlSettingsFrontend interface.");
                }

                // The base is updated before the typed field; if the base setter throws, the typed
                // parent field is left unchanged.
                base.Parent = value;
                this.parent = value as IDynamicLevel2ControlSettingsFrontend;
            }
        }

        /// <summary>
        /// Lookup example: the child has no BasicFont flag, the parent's flag is set to a 12pt
        /// font, so the child returns that 12pt font; if neither has it set and the parent has no
        /// parent, the Tahoma 10.5 regular default below is returned.
        /// </summary>
        public virtual StorableFont BasicFont {
            get {
                if (backend.BasicFontHasValue) {
                    return backend.BasicFont;
                }

                if (parent != null) {
                    return parent.BasicFont;
                }

                // A new Font is built on every fallback read and turned into a StorableFont by
                // conversion, so callers get a fresh object each time rather than a shared one.
                return new Font("Tahoma", 10.50f, FontStyle.Regular);
            }
            // Raising the flag is what makes the stored value win over the parent; with no way
            // shown to lower it, the override stays in place until the backend flag is reset
            // elsewhere.
            set {
                backend.BasicFont = value;
                backend.BasicFontHasValue = true;
            }
        }

        public virtual StorableFont OrderFont {
            get {
                if (backend.OrderFontHasValue) {
                    return backend.OrderFont;
                }

                if (parent != null) {
                    return parent.OrderFont;
                }

                // Same face and size as BasicFont but bold; the two fall back independently, so
                // overriding one does not affect the other.
                return new Font("Tahoma", 10.50f, FontStyle.Bold);
            }
            set {
                backend.OrderFont = value;
                backend.OrderFontHasValue = true;
            }
        }

        public virtual StorableColor TextColor {
            get {
                if (backend.TextColorHasValue) {
                    return backend.TextColor;
                }

                if (parent != null) {
                    return parent.TextColor;
                }

                // This literal and the backend's initializer are separate copies; the getter never
                // reads the backend field while the flag is false, so changing only one of them
                // changes nothing seen here.
                return Color.White;
            }
            set {
                backend.TextColor = value;
                backend.TextColorHasValue = true;
            }
        }

        public virtual StorableColor FreeAndSpreadPriceTextColor {
            get {
                if (backend.FreeAndSpreadPriceTextColorHasValue) {
                    return backend.FreeAndSpreadPriceTextColor;
                }

                if (parent != null) {
                    return parent.FreeAndSpreadPriceTextColor;
                }

                return Color.FromArgb(115, 115, 115);
            }
            set {
                backend.FreeAndSpreadPriceTextColor = value;
                backend.FreeAndSpreadPriceTextColorHasValue = true;
            }
        }

        public virtual StorableColor BestAskColor {
            get {
                if (backend.BestAskColorHasValue) {
                    return backend.BestAskColor;
                }

                if (parent != null) {
                    return parent.BestAskColor;
                }

                // Three-argument FromArgb gives an opaque colour (alpha 255).
                return Color.FromArgb(191, 24, 8);
            }
            set {
                backend.BestAskColor = value;
                backend.BestAskColorHasValue = true;
            }
        }

        public virtual StorableColor BestBidColor {
            get {
                if (backend.BestBidColorHasValue) {
                    return backend.BestBidColor;
                }

                if (parent != null) {
                    return parent.BestBidColor;
                }

                return Color.FromArgb(29, 136, 188);
            }
            set {
                backend.BestBidColor = value;
                backend.BestBidColorHasValue = true;
            }
        }

        public virtual StorableColor AskColor {
            get {
                if (backend.AskColorHasValue) {
                    return backend.AskColor;
                }

                if (parent != null) {
                    return parent.AskColor;
                }

                return Color.FromArgb(27, 6, 6);
            }
            set {
                backend.AskColor = value;
                backend.AskColorHasValue = true;
            }
        }

        public virtual StorableColor BidColor {
            get {
                if (backend.BidColorHasValue) {
                    return backend.BidColor;
                }

                if (parent != null) {
                    return parent.BidColor;
                }

                return Color.FromArgb(13, 22, 28);
            }
            set {
                backend.BidColor = value;
                backend.BidColorHasValue = true;
            }
        }

        public virtual StorableColor HighlightColor {
            get {
                if (backend.HighlightColorHasValue) {
                    return backend.HighlightColor;
                }

                if (parent != null) {
                    return parent.HighlightColor;
                }

                // Four-argument FromArgb takes alpha first, so this default is drawn at alpha 128
                // of 255, about half transparent.
                return Color.FromArgb(128, 0, 93, 140);
            }
            set {
                backend.HighlightColor = value;
                backend.HighlightColorHasValue = true;
            }
        }

        public virtual StorableColor UnderDropHighlightedBorderColor {
            get {
                if (backend.UnderDropHighlightedBorderColorHasValue) {
                    return backend.UnderDropHighlightedBorderColor;
                }

                if (parent != null) {
                    return parent.UnderDropHighlightedBorderColor;
                }

                return Color.Brown;
            }
            set {
                backend.UnderDropHighlightedBorderColor = value;
                backend.UnderDropHighlightedBorderColorHasValue = true;
            }
        }

        public virtual StorableColor SpreadBackgroudColor {
            get {
                if (backend.SpreadBackgroudColorHasValue) {
                    return backend.SpreadBackgroudColor;
                }

                if (parent != null) {
                    return parent.SpreadBackgroudColor;
                }

                // Shares its default with FreeLevelBackgroudColor below, but each property has its
                // own flag, so they can be overridden separately.
                return Color.FromArgb(38, 38, 38);
            }
            set {
                backend.SpreadBackgroudColor = value;
                backend.SpreadBackgroudColorHasValue = true;
            }
        }

        public virtual StorableColor FreeLevelBackgroudColor {
            get {
                if (backend.FreeLevelBackgroudColorHasValue) {
                    return backend.FreeLevelBackgroudColor;
                }

                if (parent != null) {
                    return parent.FreeLevelBackgroudColor;
                }

                return Color.FromArgb(38, 38, 38);
            }
            set {
                backend.FreeLevelBackgroudColor = value;
                backend.FreeLevelBackgroudColorHasValue = true;
            }
        }

        public virtual StorableColor VolumeBarColor {
            get {
                if (backend.VolumeBarColorHasValue) {
                    return backend.VolumeBarColor;
                }

                if (parent != null) {
                    return parent.VolumeBarColor;
                }

                // Alpha 51 of 255 on white, so the bar is only a faint light overlay on whatever
                // background lies under it.
                return Color.FromArgb(51, 255, 255, 255);
            }
            set {
                backend.VolumeBarColor = value;
                backend.VolumeBarColorHasValue = true;
            }
        }

        public virtual StorableColor UnrealizedAreaColor {
            get {
                if (backend.UnrealizedAreaColorHasValue) {
                    return backend.UnrealizedAreaColor;
                }

                if (parent != null) {
                    return parent.UnrealizedAreaColor;
                }

                // Alpha 127, roughly half transparent, like OwnOrderQuoteColor below.
                return Color.FromArgb(127, 64, 0, 130);
            }
            set {
                backend.UnrealizedAreaColor = value;
                backend.UnrealizedAreaColorHasValue = true;
            }
        }

        public virtual StorableColor OwnOrderQuoteColor {
            get {
                if (backend.OwnOrderQuoteColorHasValue) {
                    return backend.OwnOrderQuoteColor;
                }

                if (parent != null) {
                    return parent.OwnOrderQuoteColor;
                }

                return Color.FromArgb(127, 207, 203, 182);
            }
            set {
                backend.OwnOrderQuoteColor = value;
                backend.OwnOrderQuoteColorHasValue = true;
            }
        }

        public virtual StorableColor MarkedPriceLevelLineColor {
            get {
                if (backend.MarkedPriceLevelLineColorHasValue) {
                    return backend.MarkedPriceLevelLineColor;
                }

                if (parent != null) {
                    return parent.MarkedPriceLevelLineColor;
                }

                return Color.FromArgb(70, 70, 70);
            }
            set {
                backend.MarkedPriceLevelLineColor = value;
                backend.MarkedPriceLevelLineColorHasValue = true;
            }
        }

        /// <summary>
        /// A stored false still raises the flag, so a child set to false hides a parent set to
        /// true; the flag, not the value, decides whether the parent is consulted.
        /// </summary>
        public virtual bool ShowPriceGrid {
            get {
                if (backend.ShowPriceGridHasValue) {
                    return backend.ShowPriceGrid;
                }

                if (parent != null) {
                    return parent.ShowPriceGrid;
                }

                return false;
            }
            set {
                backend.ShowPriceGrid = value;
                backend.ShowPriceGridHasValue = true;
            }
        }

        /// <summary>
        /// Margins are doubles with defaults 2 and 3 here and in TextMarginY; the setters accept
        /// any double, negative ones included, without checks.
        /// </summary>
        public virtual double TextMarginX {
            get {
                if (backend.TextMarginXHasValue) {
                    return backend.TextMarginX;
                }

                if (parent != null) {
                    return parent.TextMarginX;
                }

                return 2;
            }
            set {
                backend.TextMarginX = value;
                backend.TextMarginXHasValue = true;
            }
        }

        public virtual double TextMarginY {
            get {
                if (backend.TextMarginYHasValue) {
                    return backend.TextMarginY;
                }

                if (parent != null) {
                    return parent.TextMarginY;
                }

                return 3;
            }
            set {
                backend.TextMarginY = value;
                backend.TextMarginYHasValue = true;
            }
        }

        public virtual double VolumeBarMarginY {
            get {
                if (backend.VolumeBarMarginYHasValue) {
                    return backend.VolumeBarMarginY;
                }

                if (parent != null) {
                    return parent.VolumeBarMarginY;
                }

                return 1;
            }
            set {
                backend.VolumeBarMarginY = value;
                backend.VolumeBarMarginYHasValue = true;
            }
        }

        /// <summary>
        /// Integer threshold with default 300; as with every setter here, the value is stored as
        /// given, with no range check.
        /// </summary>
        public virtual int MinVolumeSizeToFillAllTheSpace {
            get {
                if (backend.MinVolumeSizeToFillAllTheSpaceHasValue) {
                    return backend.MinVolumeSizeToFillAllTheSpace;
                }

                if (parent != null) {
                    return parent.MinVolumeSizeToFillAllTheSpace;
                }

                return 300;
            }
            set {
                backend.MinVolumeSizeToFillAllTheSpace = value;
                backend.MinVolumeSizeToFillAllTheSpaceHasValue = true;
            }
        }

        /// <summary>
        /// Last property in the chain; default 0, and the setter takes any int, including values
        /// outside 0 to 100, without clamping.
        /// </summary>
        public virtual int AutoCenteringPercents {
            get {
                if (backend.AutoCenteringPercentsHasValue) {
                    return backend.AutoCenteringPercents;
                }

                if (parent != null) {
                    return parent.AutoCenteringPercents;
                }

                return 0;
            }
            set {
                backend.AutoCenteringPercents = value;
                backend.AutoCenteringPercentsHasValue = true;
            }
        }
    }
}
