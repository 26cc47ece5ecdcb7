/*
 * Sets up the Clock settings group, builds its editor pane with a time zone editor and an
 * always-on-top editor, and supplies built-in default settings for each persist id.
 */
using System;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;

namespace Jalvivex.ClientTerminal.Part.Clock
{
    public class ClockSettingsInterfaceInstaller : ISettingsInstaller, ISettingsInterfaceInstaller
    {
        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            settings.SetGroupName(Strings.T("Clock"))
                .ShowGroupItemId("Clock");
        }

        public void BuildSettingPane(Jalvivex.ClientTerminal.Part.Settings.Pane.IEditorPane editorPane, Jalvivex.ClientTerminal.Framework.Settings.ISettings settings, Type windowType)
        {
            // Throws InvalidCastException if the settings object is not a ClockSettings.
            var casted = (ClockSettings)settings;
            editorPane.AddEnumEditor(Strings.T("Time zone"), casted, () => casted.CurrentType)
                .AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost);
        }

        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            // Only the persist id Clock gets Moscow as an explicitly stored zone plus a default
            // window position. Any other id gets an empty window position and leaves
            // CurrentTypeHasValue false, so its zone is read from the parent settings.
            var wrapBackend = persistId == "Clock"
                ? new ClockSettingsBackend
                {
                    CurrentType = Jalvivex.Common.Time.ExchangeTime.Moscow, CurrentTypeHasValue = true, PersistId = persistId,
                    WindowSettings = Jalvivex.ClientTerminal.Framework.Settings.Library.WindowPositionSettingsExtensions.CreateDefault()
                }.WrapBackend()
                : new ClockSettingsBackend { PersistId = persistId, WindowSettings = new Jalvivex.ClientTerminal.Framework.Settings.Library.WindowPositionSettingsBackend() }.WrapBackend();
            return wrapBackend;
        }
    }
}
