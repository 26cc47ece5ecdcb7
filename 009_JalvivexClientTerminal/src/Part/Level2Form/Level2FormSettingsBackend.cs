/*
 * Stores the raw Level2 form settings that the frontend resolves. Each scalar setting pairs a
 * value field with a HasValue flag. The flag alone decides whether the frontend uses the stored
 * value or moves on to the parent and then to its fallback. No property here raises a flag itself.
 * The nested panel backends are created eagerly with the concrete types that the frontend
 * constructor tests for, so a freshly built backend gets all six panel frontends wrapped.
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
using System;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    /// <summary>
    /// Backend settings for <see cref="Level2Form"/>.
    /// </summary>
    [FrontendSettingsType(typeof(Level2FormSettings))]
    public class Level2FormSettingsBackend : LinkableWindowPresenterSettingsBackend, ILevel2FormSettingsBackend
    {
        /// <summary>
        /// Starts as LinkInfo.Empty, the same value the frontend returns when neither this backend
        /// nor a parent supplies one.
        /// </summary>
        protected LinkInfoWrapper linkInfo = Framework.Linkage.Data.LinkInfo.Empty;

        /// <see cref="ILevel2FormSettings.LinkInfo"/>
        public LinkInfoWrapper LinkInfo
        {
            // Reads the raw field, whether or not LinkInfoHasValue is set.
            get { return this.linkInfo; }
            // Writes only the value. A caller that bypasses the frontend must also set
            // LinkInfoHasValue, or the frontend keeps reading the parent or fallback.
            set { this.linkInfo = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool LinkInfoHasValue { get; set; }

        /// <summary>
        /// Initial true matches the frontend fallback, so an unset flag and a set flag with this
        /// value read alike when there is no parent.
        /// </summary>
        protected bool sendOrderWithEnter = true;

        /// <see cref="ILevel2FormSettings.SendOrderWithEnter"/>
        public bool SendOrderWithEnter
        {
            get { return this.sendOrderWithEnter; }
            // Does not touch SendOrderWithEnterHasValue; only the frontend setter raises it.
            set { this.sendOrderWithEnter = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool SendOrderWithEnterHasValue { get; set; }

        /// <summary>
        /// Initial true, matching the frontend fallback.
        /// </summary>
        protected bool lettersEditTicker = true;

        /// <see cref="ILevel2FormSettings.LettersEditTicker"/>
        public bool LettersEditTicker
        {
            get { return this.lettersEditTicker; }
            set { this.lettersEditTicker = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool LettersEditTickerHasValue { get; set; }

        /// <summary>
        /// Initial false, matching the frontend fallback.
        /// </summary>
        protected bool isNumpadEditsQty = false;

        /// <see cref="ILevel2FormSettings.IsNumpadEditsQty"/>
        public bool IsNumpadEditsQty
        {
            get { return this.isNumpadEditsQty; }
            set { this.isNumpadEditsQty = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool IsNumpadEditsQtyHasValue { get; set; }

        /// <summary>
        /// Initial Horizontal, matching the frontend fallback.
        /// </summary>
        protected Level2Type type = Level2Type.Horizontal;

        /// <see cref="ILevel2FormSettings.Type"/>
        public Level2Type Type
        {
            get { return this.type; }
            // Raw write; TypeHasValue must be set separately for the value to be used.
            set { this.type = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool TypeHasValue { get; set; }

        /// <summary>
        /// Created as the exact concrete type the frontend tests for. Replacing it with another
        /// implementation or null makes the frontend leave StaticLevel2Settings null.
        /// </summary>
        protected ILevel2ControlSettingsBackend staticLevel2Settings = new Level2ControlSettingsBackend();

        /// <see cref="ILevel2FormSettings.StaticLevel2Settings"/>
        public ILevel2ControlSettingsBackend StaticLevel2Settings
        {
            get { return this.staticLevel2Settings; }
            // Any value is accepted here; the frontend's concrete-type test happens only once, in
            // its constructor.
            set { this.staticLevel2Settings = value; }
        }

        /// <summary>
        /// Concrete DynamicLevel2ControlSettingsBackend, required for the frontend to wrap it.
        /// </summary>
        protected IDynamicLevel2ControlSettingsBackend dynamicLevel2Settings = new DynamicLevel2ControlSettingsBackend();

        /// <see cref="ILevel2FormSettings.DynamicLevel2Settings"/>
        public IDynamicLevel2ControlSettingsBackend DynamicLevel2Settings
        {
            get { return this.dynamicLevel2Settings; }
            set { this.dynamicLevel2Settings = value; }
        }

        /// <summary>
        /// Concrete SendOrderControlSettingsBackend, required for the frontend to wrap it.
        /// </summary>
        protected ISendOrderControlSettingsBackend sendOrderControlSettings = new SendOrderControlSettingsBackend();

        /// <see cref="ILevel2FormSettings.SendOrderControlSettings"/>
        public ISendOrderControlSettingsBackend SendOrderControlSettings
        {
            get { return this.sendOrderControlSettings; }
            set { this.sendOrderControlSettings = value; }
        }

        /// <summary>
        /// Concrete Level1ControlSettingsBackend, required for the frontend to wrap it.
        /// </summary>
        protected ILevel1ControlSettingsBackend level1ControlSettings = new Level1ControlSettingsBackend();

        /// <see cref="ILevel2FormSettings.Level1ControlSettings"/>
        public ILevel1ControlSettingsBackend Level1ControlSettings
        {
            get { return this.level1ControlSettings; }
            set { this.level1ControlSettings = value; }
        }

        /// <summary>
        /// Concrete PositionRowControlSettingsBackend, required for the frontend to wrap it.
        /// </summary>
        protected IPositionRowControlSettingsBackend positionRowControlSettings = new PositionRowControlSettingsBackend();

        /// <see cref="ILevel2FormSettings.PositionRowControlSettings"/>
        public IPositionRowControlSettingsBackend PositionRowControlSettings
        {
            get { return this.positionRowControlSettings; }
            set { this.positionRowControlSettings = value; }
        }

        /// <summary>
        /// Concrete InfoPanelControlSettingsBackend, required for the frontend to wrap it.
        /// </summary>
        protected IInfoPanelControlSettingsBackend infoPanelControlSettings = new InfoPanelControlSettingsBackend();

        /// <see cref="ILevel2FormSettings.InfoPanelControlSettings"/>
        public IInfoPanelControlSettingsBackend InfoPanelControlSettings
        {
            get { return this.infoPanelControlSettings; }
            set { this.infoPanelControlSettings = value; }
        }

        /// <summary>
        /// Initial false, matching the frontend fallback; its flag is separate from the decreasing
        /// one.
        /// </summary>
        protected bool isIncreasingQtyRelative = false;

        /// <see cref="ILevel2FormSettings.IsIncreasingQtyRelative"/>
        public bool IsIncreasingQtyRelative
        {
            get { return this.isIncreasingQtyRelative; }
            set { this.isIncreasingQtyRelative = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool IsIncreasingQtyRelativeHasValue { get; set; }

        /// <summary>
        /// Initial false, matching the frontend fallback.
        /// </summary>
        protected bool isDecreasingQtyRelative = false;

        /// <see cref="ILevel2FormSettings.IsDecreasingQtyRelative"/>
        public bool IsDecreasingQtyRelative
        {
            get { return this.isDecreasingQtyRelative; }
            set { this.isDecreasingQtyRelative = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool IsDecreasingQtyRelativeHasValue { get; set; }

        /// <summary>
        /// Initial 1, matching the frontend fallback. There is no range check in either class.
        /// </summary>
        protected int ifIncreasingPosition = 1;

        /// <see cref="ILevel2FormSettings.IfIncreasingPosition"/>
        public int IfIncreasingPosition
        {
            get { return this.ifIncreasingPosition; }
            set { this.ifIncreasingPosition = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool IfIncreasingPositionHasValue { get; set; }

        /// <summary>
        /// Initial 1, matching the frontend fallback.
        /// </summary>
        protected int ifDecreasingPosition = 1;

        /// <see cref="ILevel2FormSettings.IfDecreasingPosition"/>
        public int IfDecreasingPosition
        {
            get { return this.ifDecreasingPosition; }
            set { this.ifDecreasingPosition = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool IfDecreasingPositionHasValue { get; set; }

        /// <summary>
        /// Initial 1, matching the frontend fallback.
        /// </summary>
        protected int ifOpeningPosition = 1;

        /// <see cref="ILevel2FormSettings.IfOpeningPosition"/>
        public int IfOpeningPosition
        {
            get { return this.ifOpeningPosition; }
            set { this.ifOpeningPosition = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool IfOpeningPositionHasValue { get; set; }

        /// <summary>
        /// No initializer, so the field starts at the enum's zero value. It is read only once
        /// SizeUnitsHasValue is true, so it matters only if the flag is raised without a value
        /// being written.
        /// </summary>
        protected SizeUnits sizeUnits;

        /// <see cref="ILevel2FormSettings.SizeUnits"/>
        public SizeUnits SizeUnits
        {
            get { return this.sizeUnits; }
            set { this.sizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool SizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while MicexSizeUnitsHasValue is true.
        /// </summary>
        protected SizeUnits micexSizeUnits;

        /// <see cref="ILevel2FormSettings.MicexSizeUnits"/>
        public SizeUnits MicexSizeUnits
        {
            get { return this.micexSizeUnits; }
            set { this.micexSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool MicexSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while RtsSizeUnitsHasValue is true.
        /// </summary>
        protected SizeUnits rtsSizeUnits;

        /// <see cref="ILevel2FormSettings.RtsSizeUnits"/>
        public SizeUnits RtsSizeUnits
        {
            get { return this.rtsSizeUnits; }
            set { this.rtsSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool RtsSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while UsSizeUnitsHasValue is true.
        /// </summary>
        protected SizeUnits usSizeUnits;

        /// <see cref="ILevel2FormSettings.UsSizeUnits"/>
        public SizeUnits UsSizeUnits
        {
            get { return this.usSizeUnits; }
            set { this.usSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool UsSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Explicitly Lots, matching the frontend fallback for this market.
        /// </summary>
        protected SizeUnits hitBtcSizeUnits = SizeUnits.Lots;

        /// <see cref="ILevel2FormSettings.HitBtcSizeUnits"/>
        public SizeUnits HitBtcSizeUnits
        {
            get { return this.hitBtcSizeUnits; }
            set { this.hitBtcSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool HitBtcSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Explicitly Lots, matching the frontend fallback for this market.
        /// </summary>
        protected SizeUnits utexSizeUnits = SizeUnits.Lots;

        /// <see cref="ILevel2FormSettings.UtexSizeUnits"/>
        public SizeUnits UtexSizeUnits
        {
            get { return this.utexSizeUnits; }
            set { this.utexSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool UtexSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while UxSizeUnitsHasValue is true.
        /// </summary>
        protected SizeUnits uxSizeUnits;

        /// <see cref="ILevel2FormSettings.UxSizeUnits"/>
        public SizeUnits UxSizeUnits
        {
            get { return this.uxSizeUnits; }
            set { this.uxSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool UxSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while its flag is true.
        /// </summary>
        protected SizeUnits opraSizeUnits;

        /// <see cref="ILevel2FormSettings.OpraSizeUnits"/>
        public SizeUnits OpraSizeUnits
        {
            get { return this.opraSizeUnits; }
            set { this.opraSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool OpraSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while CmeSizeUnitsHasValue is true.
        /// </summary>
        protected SizeUnits cmeSizeUnits;

        /// <see cref="ILevel2FormSettings.CmeSizeUnits"/>
        public SizeUnits CmeSizeUnits
        {
            get { return this.cmeSizeUnits; }
            set { this.cmeSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool CmeSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while EurexSizeUnitsHasValue is true.
        /// </summary>
        protected SizeUnits eurexSizeUnits;

        /// <see cref="ILevel2FormSettings.EurexSizeUnits"/>
        public SizeUnits EurexSizeUnits
        {
            get { return this.eurexSizeUnits; }
            set { this.eurexSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool EurexSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts at the enum's zero value; used only while ForexSizeUnitsHasValue is true.
        /// </summary>
        protected SizeUnits forexSizeUnits;

        /// <see cref="ILevel2FormSettings.ForexSizeUnits"/>
        public SizeUnits ForexSizeUnits
        {
            get { return this.forexSizeUnits; }
            set { this.forexSizeUnits = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool ForexSizeUnitsHasValue { get; set; }

        /// <summary>
        /// Starts false, the default for bool, which also matches the frontend fallback.
        /// </summary>
        protected bool showFractionalLots;

        /// <see cref="ILevel2FormSettings.ShowFractionalLots"/>
        public bool ShowFractionalLots
        {
            get { return this.showFractionalLots; }
            set { this.showFractionalLots = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool ShowFractionalLotsHasValue { get; set; }

        /// <summary>
        /// Starts false, matching the frontend fallback.
        /// </summary>
        protected bool showLotPrice;

        /// <see cref="ILevel2FormSettings.ShowLotPrice"/>
        public bool ShowLotPrice
        {
            get { return this.showLotPrice; }
            // Raw write like every setter here; ShowLotPriceHasValue must be raised separately for
            // the value to take effect.
            set { this.showLotPrice = value; }
        }

        /// <see cref="IHasValue.HasValue"/>
        public bool ShowLotPriceHasValue { get; set; }
    }
}
