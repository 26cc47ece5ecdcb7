/*
 * Supplies the activity log's settings to the settings framework. It provides hardcoded defaults
 * keyed by persist id, the group label and item shown in the settings tree, and an editor pane
 * with a single always-on-top toggle bound to the window settings.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Framework;

namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    public class ActivityLogSettingsInterfaceInstaller : ISettingsInstaller, ISettingsInterfaceInstaller
    {
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            if (persistId == "ActivityLog")
            {
                return new ActivityLogSettingsBackend
                {
                    PersistId = persistId,
                    WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
                }.WrapBackend();
            }
            // Any other persist id returns null, e.g. "ActivityLog2" gets no defaults from this
            // installer.
            return null;
        }

        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            settings.SetGroupName(Strings.T("Activity log"))
                .ShowGroupItemId("ActivityLog");
        }

        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
            // Because this is a direct cast, passing settings that are not ActivityLogSettings
            // throws InvalidCastException.
            var casted = (ActivityLogSettings)settings;

            editorPane.AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost);
        }
    }
}
