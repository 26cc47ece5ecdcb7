/*
 * Backend form of the level 2 form settings. Each of the twenty-three values in
 * ILevel2FormSettings has a matching HasValue flag here. The form also owns the backend settings
 * of six child controls: static and dynamic level 2, send order, level 1, position row and info
 * panel. Those child objects have no flags here, and the child backends shown carry flags of their
 * own.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.Level1Control;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.PositionRowControl;
using Jalvivex.ClientTerminal.Part.SendOrderControl;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    public interface ILevel2FormSettingsBackend : ILevel2FormSettings, ISettingsBackend
    {
        bool LinkInfoHasValue { get; set; }
        bool SendOrderWithEnterHasValue { get; set; }
        bool LettersEditTickerHasValue { get; set; }
        bool IsNumpadEditsQtyHasValue { get; set; }
        bool TypeHasValue { get; set; }
        /// <summary>
        /// The six child settings are backend objects, and ILevel2FormSettingsFrontend pairs each
        /// of them with a frontend object.
        /// </summary>
        ILevel2ControlSettingsBackend StaticLevel2Settings { get; set; }
        IDynamicLevel2ControlSettingsBackend DynamicLevel2Settings { get; set; }
        ISendOrderControlSettingsBackend SendOrderControlSettings { get; set; }
        ILevel1ControlSettingsBackend Level1ControlSettings { get; set; }
        IPositionRowControlSettingsBackend PositionRowControlSettings { get; set; }
        IInfoPanelControlSettingsBackend InfoPanelControlSettings { get; set; }
        bool IsIncreasingQtyRelativeHasValue { get; set; }
        bool IsDecreasingQtyRelativeHasValue { get; set; }
        bool IfIncreasingPositionHasValue { get; set; }
        bool IfDecreasingPositionHasValue { get; set; }
        bool IfOpeningPositionHasValue { get; set; }
        bool SizeUnitsHasValue { get; set; }
        /// <summary>
        /// One flag for each market size unit, in the same order as the values in
        /// ILevel2FormSettings.
        /// </summary>
        bool MicexSizeUnitsHasValue { get; set; }
        bool RtsSizeUnitsHasValue { get; set; }
        bool UsSizeUnitsHasValue { get; set; }
        bool HitBtcSizeUnitsHasValue { get; set; }
        bool UtexSizeUnitsHasValue { get; set; }
        bool UxSizeUnitsHasValue { get; set; }
        bool OpraSizeUnitsHasValue { get; set; }
        bool CmeSizeUnitsHasValue { get; set; }
        bool EurexSizeUnitsHasValue { get; set; }
        bool ForexSizeUnitsHasValue { get; set; }
        bool ShowFractionalLotsHasValue { get; set; }
        bool ShowLotPriceHasValue { get; set; }
    }
}
