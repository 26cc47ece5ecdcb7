/*
 * Resolves each Level2 form setting in three steps: the value in the wrapped backend when its
 * HasValue flag is true, else the parent frontend's value, else a fixed fallback in the getter.
 * Setters store the value and raise the flag, so the local value then hides the parent's. The
 * constructor wraps the six nested panel backends in rollback proxies from
 * InpcRollbackProxyCreator. The Parent setter later links each nested frontend to the parent's
 * matching one. Until Parent is assigned, the parent field is null and every unset setting reads
 * its fallback.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.Level1Control;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.PositionRowControl;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using System;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    /// <summary>
    /// Frontend settings for <see cref="Level2Form"/>.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class Level2FormSettings : LinkableWindowPresenterSettings, ILevel2FormSettingsFrontend
    {
        /// <summary>
        /// Holds both the stored values and their HasValue flags; every getter reads this object
        /// first and every setter writes only to it.
        /// </summary>
        private readonly Level2FormSettingsBackend backend;
        /// <summary>
        /// Typed copy of base.Parent, written only by the Parent setter. While it is null the
        /// getters skip the inherited step and go straight to their fallback.
        /// </summary>
        ILevel2FormSettingsFrontend parent;

        /// <summary>
        /// Wraps each nested backend in a rollback-aware proxy. A nested backend that is null, or
        /// of a type other than the concrete one tested, leaves its frontend property null. A later
        /// Parent assignment then skips it.
        /// </summary>
        public Level2FormSettings(Level2FormSettingsBackend backend) : base(backend)
        {
            this.backend = backend;

            // The "as" cast yields null both when the backend slot is null and when it holds
            // another implementation of the interface, so one test covers both cases.
            Level2ControlSettingsBackend staticLevel2SettingsBackend = backend.StaticLevel2Settings as Level2ControlSettingsBackend;
            if (staticLevel2SettingsBackend != null)
            {
                // The field is set directly rather than through the virtual property, and the
                // change notification is then raised by hand on the next statement.
                this.staticLevel2Settings = InpcRollbackProxyCreator.Instance
                    .Create<Level2ControlSettings>(staticLevel2SettingsBackend);

                NotifyPropertyChanged(() => this.StaticLevel2Settings);
            }

            // Same pattern as the static panel above; the six blocks read different backend
            // properties, so their order does not matter.
            DynamicLevel2ControlSettingsBackend dynamicLevel2SettingsBackend = backend.DynamicLevel2Settings as DynamicLevel2ControlSettingsBackend;
            if (dynamicLevel2SettingsBackend != null)
            {
                this.dynamicLevel2Settings = InpcRollbackProxyCreator.Instance
                    .Create<DynamicLevel2ControlSettings>(dynamicLevel2SettingsBackend);

                NotifyPropertyChanged(() => this.DynamicLevel2Settings);
            }

            // Send-order panel: wrapped only when the backend holds exactly
            // SendOrderControlSettingsBackend.
            SendOrderControlSettingsBackend sendOrderControlSettingsBackend = backend.SendOrderControlSettings as SendOrderControlSettingsBackend;
            if (sendOrderControlSettingsBackend != null)
            {
                this.sendOrderControlSettings = InpcRollbackProxyCreator.Instance
                    .Create<SendOrderControlSettings>(sendOrderControlSettingsBackend);

                NotifyPropertyChanged(() => this.SendOrderControlSettings);
            }

            // Level1 panel: a different implementation in this slot leaves Level1ControlSettings
            // null for the life of this object unless it is assigned later.
            Level1ControlSettingsBackend level1ControlSettingsBackend = backend.Level1ControlSettings as Level1ControlSettingsBackend;
            if (level1ControlSettingsBackend != null)
            {
                this.level1ControlSettings = InpcRollbackProxyCreator.Instance
                    .Create<Level1ControlSettings>(level1ControlSettingsBackend);

                NotifyPropertyChanged(() => this.Level1ControlSettings);
            }

            // Position-row panel, same cast-then-wrap rule.
            PositionRowControlSettingsBackend positionRowControlSettingsBackend = backend.PositionRowControlSettings as PositionRowControlSettingsBackend;
            if (positionRowControlSettingsBackend != null)
            {
                this.positionRowControlSettings = InpcRollbackProxyCreator.Instance
                    .Create<PositionRowControlSettings>(positionRowControlSettingsBackend);

                NotifyPropertyChanged(() => this.PositionRowControlSettings);
            }

            // Info panel is the last of the six nested settings objects built here.
            InfoPanelControlSettingsBackend infoPanelControlSettingsBackend = backend.InfoPanelControlSettings as InfoPanelControlSettingsBackend;
            if (infoPanelControlSettingsBackend != null)
            {
                this.infoPanelControlSettings = InpcRollbackProxyCreator.Instance
                    .Create<InfoPanelControlSettings>(infoPanelControlSettingsBackend);

                NotifyPropertyChanged(() => this.InfoPanelControlSettings);
            }
        }

        /// <see cref="Settings.Parent"/>
        public override ISettings Parent
        {
            get
            {
                return base.Parent;
            }

            set
            {
                // The "is" test is false for null as well, so assigning null throws
                // InvalidOperationException just like assigning a parent of the wrong type.
                if (!(value is ILevel2FormSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement ILevel2FormSettingsFrontend interface.");
                }

                // The base setter runs first; if it throws, the typed parent field keeps its
                // previous value and no nested panel is re-linked.
                base.Parent = value;
                // The type test above has passed, so this cast cannot produce null here.
                this.parent = value as ILevel2FormSettingsFrontend;
                // Each nested panel is chained to the matching panel of the parent, so unset panel
                // values resolve through the parent window too. A nested frontend missing on this
                // object is skipped.
                if (this.StaticLevel2Settings != null) this.StaticLevel2Settings.Parent = parent.StaticLevel2Settings;
                // The value passed may be null when the parent's own constructor left that slot
                // null.
                if (this.DynamicLevel2Settings != null) this.DynamicLevel2Settings.Parent = parent.DynamicLevel2Settings;
                if (this.SendOrderControlSettings != null) this.SendOrderControlSettings.Parent = parent.SendOrderControlSettings;
                if (this.Level1ControlSettings != null) this.Level1ControlSettings.Parent = parent.Level1ControlSettings;
                if (this.PositionRowControlSettings != null) this.PositionRowControlSettings.Parent = parent.PositionRowControlSettings;
                if (this.InfoPanelControlSettings != null) this.InfoPanelControlSettings.Parent = parent.InfoPanelControlSettings;
            }
        }

        /// <see cref="ILevel2FormSettings.LinkInfo"/>
        public virtual LinkInfoWrapper LinkInfo
        {
            get
            {
                // Example: local flag false and a parent whose flag is true returns the parent's
                // link; with no parent the result is LinkInfo.Empty, the same value the backend
                // field starts with.
                if (backend.LinkInfoHasValue) return backend.LinkInfo;
                if (parent != null) return parent.LinkInfo;
                return Framework.Linkage.Data.LinkInfo.Empty;
            }

            set
            {
                // The value is written before the flag. Once the flag is true this class never
                // clears it, so later changes on the parent no longer show through here.
                backend.LinkInfo = value;
                backend.LinkInfoHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.SendOrderWithEnter"/>
        public virtual bool SendOrderWithEnter
        {
            get
            {
                // Fallback is true. A fresh backend also holds true, but that stored value is
                // ignored until SendOrderWithEnterHasValue is set.
                if (backend.SendOrderWithEnterHasValue) return backend.SendOrderWithEnter;
                if (parent != null) return parent.SendOrderWithEnter;
                return true;
            }

            set
            {
                backend.SendOrderWithEnter = value;
                backend.SendOrderWithEnterHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.LettersEditTicker"/>
        public virtual bool LettersEditTicker
        {
            get
            {
                // Fallback true, as for SendOrderWithEnter; the chain order is the same in every
                // scalar getter of this class.
                if (backend.LettersEditTickerHasValue) return backend.LettersEditTicker;
                if (parent != null) return parent.LettersEditTicker;
                return true;
            }

            set
            {
                backend.LettersEditTicker = value;
                backend.LettersEditTickerHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.IsNumpadEditsQty"/>
        public virtual bool IsNumpadEditsQty
        {
            get
            {
                // Fallback false. Example: flag false and a parent returning true gives true, even
                // though the local backend field still holds false.
                if (backend.IsNumpadEditsQtyHasValue) return backend.IsNumpadEditsQty;
                if (parent != null) return parent.IsNumpadEditsQty;
                return false;
            }

            set
            {
                backend.IsNumpadEditsQty = value;
                backend.IsNumpadEditsQtyHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.Type"/>
        public virtual Level2Type Type
        {
            get
            {
                // Falls back to Level2Type.Horizontal, matching the backend's initial value.
                if (backend.TypeHasValue) return backend.Type;
                if (parent != null) return parent.Type;
                return Level2Type.Horizontal;
            }

            set
            {
                // Flag raised after the value, as in every other setter here, so the stored Type
                // takes effect on the next read.
                backend.Type = value;
                backend.TypeHasValue = true;
            }
        }

        private ILevel2ControlSettingsFrontend staticLevel2Settings;

        /// <see cref="ILevel2FormSettings.StaticLevel2Settings"/>
        public virtual ILevel2ControlSettingsFrontend StaticLevel2Settings
        {
            // Plain field access with no inheritance step. Replacing this object after Parent was
            // set does not link the new one to the parent's panel; only the Parent setter does
            // that.
            get { return staticLevel2Settings; }
            set { staticLevel2Settings = value; }
        }

        private IDynamicLevel2ControlSettingsFrontend dynamicLevel2Settings;

        /// <see cref="ILevel2FormSettings.DynamicLevel2Settings"/>
        public virtual IDynamicLevel2ControlSettingsFrontend DynamicLevel2Settings
        {
            // Same plain storage as StaticLevel2Settings; null when the constructor's type test
            // failed.
            get { return dynamicLevel2Settings; }
            set { dynamicLevel2Settings = value; }
        }

        private ISendOrderControlSettingsFrontend sendOrderControlSettings;

        /// <see cref="ILevel2FormSettings.SendOrderControlSettings"/>
        public virtual ISendOrderControlSettingsFrontend SendOrderControlSettings
        {
            // Plain storage; the Parent setter skips this slot while it is null.
            get { return sendOrderControlSettings; }
            set { sendOrderControlSettings = value; }
        }

        private ILevel1ControlSettingsFrontend level1ControlSettings;

        /// <see cref="ILevel2FormSettings.Level1ControlSettings"/>
        public virtual ILevel1ControlSettingsFrontend Level1ControlSettings
        {
            // Plain storage; no notification is raised here, unlike the constructor's direct
            // assignments.
            get { return level1ControlSettings; }
            set { level1ControlSettings = value; }
        }

        private IPositionRowControlSettingsFrontend positionRowControlSettings;

        /// <see cref="ILevel2FormSettings.PositionRowControlSettings"/>
        public virtual IPositionRowControlSettingsFrontend PositionRowControlSettings
        {
            // Plain storage for the position-row panel frontend.
            get { return positionRowControlSettings; }
            set { positionRowControlSettings = value; }
        }

        private IInfoPanelControlSettingsFrontend infoPanelControlSettings;

        /// <see cref="ILevel2FormSettings.InfoPanelControlSettings"/>
        public virtual IInfoPanelControlSettingsFrontend InfoPanelControlSettings
        {
            // Plain storage for the info-panel frontend.
            get { return infoPanelControlSettings; }
            set { infoPanelControlSettings = value; }
        }

        /// <see cref="ILevel2FormSettings.IsIncreasingQtyRelative"/>
        public virtual bool IsIncreasingQtyRelative
        {
            get
            {
                // Fallback false, the same as IsDecreasingQtyRelative below.
                if (backend.IsIncreasingQtyRelativeHasValue) return backend.IsIncreasingQtyRelative;
                if (parent != null) return parent.IsIncreasingQtyRelative;
                return false;
            }

            set
            {
                backend.IsIncreasingQtyRelative = value;
                backend.IsIncreasingQtyRelativeHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.IsDecreasingQtyRelative"/>
        public virtual bool IsDecreasingQtyRelative
        {
            get
            {
                // Resolved independently of IsIncreasingQtyRelative; setting one flag does not
                // affect the other.
                if (backend.IsDecreasingQtyRelativeHasValue) return backend.IsDecreasingQtyRelative;
                if (parent != null) return parent.IsDecreasingQtyRelative;
                return false;
            }

            set
            {
                backend.IsDecreasingQtyRelative = value;
                backend.IsDecreasingQtyRelativeHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.IfIncreasingPosition"/>
        public virtual int IfIncreasingPosition
        {
            get
            {
                // Fallback 1. Neither this getter nor the setter checks the range, so zero or
                // negative values pass through unchanged.
                if (backend.IfIncreasingPositionHasValue) return backend.IfIncreasingPosition;
                if (parent != null) return parent.IfIncreasingPosition;
                return 1;
            }

            set
            {
                backend.IfIncreasingPosition = value;
                backend.IfIncreasingPositionHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.IfDecreasingPosition"/>
        public virtual int IfDecreasingPosition
        {
            get
            {
                // Fallback 1, resolved by the same three-step chain.
                if (backend.IfDecreasingPositionHasValue) return backend.IfDecreasingPosition;
                if (parent != null) return parent.IfDecreasingPosition;
                return 1;
            }

            set
            {
                backend.IfDecreasingPosition = value;
                backend.IfDecreasingPositionHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.IfOpeningPosition"/>
        public virtual int IfOpeningPosition
        {
            get
            {
                // Fallback 1. Example: no local flag and no parent gives 1; a local value of 5
                // with its flag set gives 5 whatever the parent holds.
                if (backend.IfOpeningPositionHasValue) return backend.IfOpeningPosition;
                if (parent != null) return parent.IfOpeningPosition;
                return 1;
            }

            set
            {
                backend.IfOpeningPosition = value;
                backend.IfOpeningPositionHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.SizeUnits"/>
        public virtual SizeUnits SizeUnits
        {
            get
            {
                // General size-unit setting with fallback Shares; it is resolved separately from
                // the per-market ones below, and none of them consults this one.
                if (backend.SizeUnitsHasValue) return backend.SizeUnits;
                if (parent != null) return parent.SizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.SizeUnits = value;
                backend.SizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.MicexSizeUnits"/>
        public virtual SizeUnits MicexSizeUnits
        {
            get
            {
                // Per-market setting with its own flag; an unset value inherits from the parent's
                // same property, not from SizeUnits.
                if (backend.MicexSizeUnitsHasValue) return backend.MicexSizeUnits;
                if (parent != null) return parent.MicexSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.MicexSizeUnits = value;
                backend.MicexSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.RtsSizeUnits"/>
        public virtual SizeUnits RtsSizeUnits
        {
            get
            {
                if (backend.RtsSizeUnitsHasValue) return backend.RtsSizeUnits;
                if (parent != null) return parent.RtsSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.RtsSizeUnits = value;
                backend.RtsSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.UsSizeUnits"/>
        public virtual SizeUnits UsSizeUnits
        {
            get
            {
                if (backend.UsSizeUnitsHasValue) return backend.UsSizeUnits;
                if (parent != null) return parent.UsSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.UsSizeUnits = value;
                backend.UsSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.HitBtcSizeUnits"/>
        public virtual SizeUnits HitBtcSizeUnits
        {
            get
            {
                // Unlike most size-unit settings here, this one falls back to Lots.
                if (backend.HitBtcSizeUnitsHasValue) return backend.HitBtcSizeUnits;
                if (parent != null) return parent.HitBtcSizeUnits;
                return SizeUnits.Lots;
            }

            set
            {
                backend.HitBtcSizeUnits = value;
                backend.HitBtcSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.UtexSizeUnits"/>
        public virtual SizeUnits UtexSizeUnits
        {
            get
            {
                // Also falls back to Lots, matching the backend field's initial value.
                if (backend.UtexSizeUnitsHasValue) return backend.UtexSizeUnits;
                if (parent != null) return parent.UtexSizeUnits;
                return SizeUnits.Lots;
            }

            set
            {
                backend.UtexSizeUnits = value;
                backend.UtexSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.UxSizeUnits"/>
        public virtual SizeUnits UxSizeUnits
        {
            get
            {
                // Falls back to Shares.
                if (backend.UxSizeUnitsHasValue) return backend.UxSizeUnits;
                if (parent != null) return parent.UxSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.UxSizeUnits = value;
                backend.UxSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.OpraSizeUnits"/>
        public virtual SizeUnits OpraSizeUnits
        {
            get
            {
                // Falls back to Shares, like the remaining per-market settings.
                if (backend.OpraSizeUnitsHasValue) return backend.OpraSizeUnits;
                if (parent != null) return parent.OpraSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.OpraSizeUnits = value;
                backend.OpraSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.CmeSizeUnits"/>
        public virtual SizeUnits CmeSizeUnits
        {
            get
            {
                if (backend.CmeSizeUnitsHasValue) return backend.CmeSizeUnits;
                if (parent != null) return parent.CmeSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.CmeSizeUnits = value;
                backend.CmeSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.EurexSizeUnits"/>
        public virtual SizeUnits EurexSizeUnits
        {
            get
            {
                // Falls back to Shares.
                if (backend.EurexSizeUnitsHasValue) return backend.EurexSizeUnits;
                if (parent != null) return parent.EurexSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.EurexSizeUnits = value;
                backend.EurexSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.ForexSizeUnits"/>
        public virtual SizeUnits ForexSizeUnits
        {
            get
            {
                // Last per-market size-unit setting; falls back to Shares.
                if (backend.ForexSizeUnitsHasValue) return backend.ForexSizeUnits;
                if (parent != null) return parent.ForexSizeUnits;
                return SizeUnits.Shares;
            }

            set
            {
                backend.ForexSizeUnits = value;
                backend.ForexSizeUnitsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.ShowFractionalLots"/>
        public virtual bool ShowFractionalLots
        {
            get
            {
                // Fallback false, matching the backend's default bool value.
                if (backend.ShowFractionalLotsHasValue) return backend.ShowFractionalLots;
                if (parent != null) return parent.ShowFractionalLots;
                return false;
            }

            set
            {
                backend.ShowFractionalLots = value;
                backend.ShowFractionalLotsHasValue = true;
            }
        }

        /// <see cref="ILevel2FormSettings.ShowLotPrice"/>
        public virtual bool ShowLotPrice
        {
            get
            {
                // Fallback false; resolved by the same chain as ShowFractionalLots.
                if (backend.ShowLotPriceHasValue) return backend.ShowLotPrice;
                if (parent != null) return parent.ShowLotPrice;
                return false;
            }

            set
            {
                backend.ShowLotPrice = value;
                backend.ShowLotPriceHasValue = true;
            }
        }
    }
}
