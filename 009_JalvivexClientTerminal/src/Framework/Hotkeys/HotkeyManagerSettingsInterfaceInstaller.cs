/*
 * Plugs hotkey settings into the settings interface. It places the hotkey group under the platform
 * section. When the pane is built, it hands the hotkey editor the manager, the settings and the
 * conflict service that were injected through the constructor.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Hotkeys;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.Common.Utils;
using System;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    /// <summary>
    /// This class binds the logic for settings interface.
    /// </summary>
    public class HotkeyManagerSettingsInterfaceInstaller : ISettingsInterfaceInstaller
    {
        private readonly IHotkeyManager manager;
        private readonly IHotkeyConflictService conflictService;

        public HotkeyManagerSettingsInterfaceInstaller(
            IHotkeyManager manager,
            IHotkeyConflictService conflictService)
        {
            this.manager = manager;
            this.conflictService = conflictService;
        }

        /// <summary>
        /// The title is passed through Strings.T once, when the type is initialised.
        /// </summary>
        public static readonly String HotkeyManagerSettingsGroupTitle = Strings.T("Hotkeys");

        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            settings
                .SetSectionName(SettingsSectionNames.PlatformSectionName)
                .SetGroupName(HotkeyManagerSettingsGroupTitle)
                .ShowGroupItemId("Hotkeys");
        }

        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
            // The cast throws InvalidCastException if the settings object is not a
            // HotkeyManagerSettings.
            HotkeyManagerSettings hotkeySettings = (HotkeyManagerSettings)settings;
            editorPane.AddHotkeyEditor(this.manager, hotkeySettings, this.conflictService);
        }
    }
}
