/*
 * Per-window-type hooks for the settings UI: one fills a settings group, and the other adds
 * editors for a settings object into an editor pane.
 */
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Framework.Settings;
using System;

namespace Jalvivex.ClientTerminal.Part.Settings {
  public interface ISettingsInterfaceInstaller {
    void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType);
    void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType);
  }
}
