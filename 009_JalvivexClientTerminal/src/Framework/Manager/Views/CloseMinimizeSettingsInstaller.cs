using System;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Wpf.Themes;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
    /// <summary>
    /// Defaults and settings pane of the close/minimize manager; the defaults match GridSticker's own.
    /// </summary>
    public class CloseMinimizeSettingsInstaller : ISettingsInstaller, ISettingsInterfaceInstaller
    {
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            // Only the close/minimize manager's persist id gets defaults; any other id returns
            // null.
            if (persistId != CloseMinimizeManager.CloseMinimizeManagerPersistId)
                return null;

            // Every HasValue flag is set, so these defaults never defer to a parent. Flags set
            // without a value pin false for AlwaysSendLastSingleButtonClicks,
            // ResendUnhandledDoubleClicksAsSingle and MoveWindowsWithMouse.
            return SettingsWrapper.WrapBackend(new CloseMinimizeManagerSettingsBackend
            {
                PersistId = persistId,
                MinimizeAllWindows = true, MinimizeAllWindowsHasValue = true,
                BringUpAllWindowsOnActivation = true, BringUpAllWindowsOnActivationHasValue = true,
                SnapWindowsToGrid = true, SnapWindowsToGridHasValue = true,
                SnapGridStrict = true, SnapGridStrictHasValue = true,
                AlwaysSendLastSingleButtonClicksHasValue = true,
                ResendUnhandledDoubleClicksAsSingleHasValue = true,
                MoveWindowsWithMouseHasValue = true,
                OpenWindowsOnTheSameScreenAsParent = true, OpenWindowsOnTheSameScreenAsParentHasValue = true,
                GridStickingIgnoreModifiers = ModifierKeys.Alt | ModifierKeys.Control, GridStickingIgnoreModifiersHasValue = true,
                WindowMouseMovingModifiers = ModifierKeys.Control, WindowMouseMovingModifiersHasValue = true,
                SnapGridWidth = 80, SnapGridWidthHasValue = true,
                SnapGridHeight = 80, SnapGridHeightHasValue = true,
                CurrentTheme = JalvivexTheme.Dark, CurrentThemeHasValue = true,
            });
        }

        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            settings
                .SetSectionName(SettingsSectionNames.PlatformSectionName)
                .SetGroupName(Strings.T("Windows"))
                .ShowGroupItemId(CloseMinimizeManager.CloseMinimizeManagerPersistId, null);
        }

        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
            // Settings of another type throw InvalidCastException. Only the seven values below are
            // edited here; the rest keep what is stored.
            var casted = (CloseMinimizeManagerSettings)settings;
            editorPane
                .AddBoolEditor(Strings.T("Minimize all windows with the main window"), casted, () => casted.MinimizeAllWindows)
                .AddBoolEditor(Strings.T("Bring up all windows when the main window is activated"), casted, () => casted.BringUpAllWindowsOnActivation)
                .AddBoolEditor(Strings.T("Snap windows to grid"), casted, () => casted.SnapWindowsToGrid)
                .AddBoolEditor(Strings.T("Snap window sizes to grid"), casted, () => casted.SnapGridStrict)
                .AddBoolEditor(Strings.T("Move windows with mouse"), casted, () => casted.MoveWindowsWithMouse)
                .AddBoolEditor(Strings.T("Open windows on the same screen as their parent"), casted, () => casted.OpenWindowsOnTheSameScreenAsParent)
                .AddEnumEditor(Strings.T("Theme"), casted, () => casted.CurrentTheme);
        }
    }
}
