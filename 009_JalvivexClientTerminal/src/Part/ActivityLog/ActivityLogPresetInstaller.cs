/*
 * Registers one menu preset for the activity log window, placed at position 9 outside a submenu
 * and bound to whatever presenter type the menu system passes in.
 */
namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    using Jalvivex.ClientTerminal.Framework.Menu.Preset;

    public class ActivityLogPresetInstaller : PresetInstallerBase
    {
        public override void InstallPresets(System.Type windowType, IPresetContainer container)
        {
            container.Add(
                new WindowPreset(this.WindowManager)
                {
                    Caption = "&Activity Log",
                    PutIntoSubmenu = false,
                    ItemPosition = 9,
                    PresenterType = windowType
                });
        }
    }
}
