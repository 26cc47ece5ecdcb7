/*
 * Frontend form of the level 2 settings. Both item lists are get-only ISettingsBindingList
 * properties, unlike the settable List properties of the backend, and the grid settings are a
 * frontend object.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface ILevel2ControlSettingsFrontend : ILevel2ControlSettings, ISettings
    {
        ISettingsBindingList<Level2BackColorItem> PriceLevelItems { get; }
        IDataGridSettingsFrontend GridSettings { get; set; }
        ISettingsBindingList<Level2MmSelectableItem> AllowedMMs { get; }
    }
}
