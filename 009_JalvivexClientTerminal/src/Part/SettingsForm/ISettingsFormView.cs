/*
 * Settings form view built from the same window, activation and hotkey contracts as other views.
 * Attach supplies the settings manager, hotkey manager, conflict service and destinations provider
 * in one call, and ApplySettings takes the saved settings.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.SettingsForm {
  public interface ISettingsFormView : IWindowView, IWindowOperations, IActivatableView, IHotkeySource {
    void ApplySettings(SettingsFormSettings savedSettings);

    void Attach(ISettingsManager settingsManager, IHotkeyManager hotkeyManager, IHotkeyConflictService conflictService, IDestinationsProvider destinationsProvider);
  }
}
