/*
 * Frontend form of the level 2 form settings, which can also be used as linkable window presenter
 * settings. It holds frontend settings for the same six child controls whose backend settings
 * ILevel2FormSettingsBackend holds, so a child setting added on one side needs its counterpart on
 * the other.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.Level1Control;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.PositionRowControl;
using Jalvivex.ClientTerminal.Part.SendOrderControl;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    public interface ILevel2FormSettingsFrontend : ILevel2FormSettings, ISettings, ILinkableWindowPresenterSettingsFrontend
    {
        ILevel2ControlSettingsFrontend StaticLevel2Settings { get; set; }
        IDynamicLevel2ControlSettingsFrontend DynamicLevel2Settings { get; set; }
        ISendOrderControlSettingsFrontend SendOrderControlSettings { get; set; }
        ILevel1ControlSettingsFrontend Level1ControlSettings { get; set; }
        IPositionRowControlSettingsFrontend PositionRowControlSettings { get; set; }
        IInfoPanelControlSettingsFrontend InfoPanelControlSettings { get; set; }
    }
}
