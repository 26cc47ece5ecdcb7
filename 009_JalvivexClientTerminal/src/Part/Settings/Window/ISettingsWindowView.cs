/*
 * Settings window view combining the window, activation and hotkey contracts. Attach takes the
 * observer, and ApplySettings takes SettingsFormSettings.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.Settings.Window {
  public interface ISettingsWindowView : IWindowView, IWindowOperations, IActivatableView, IHotkeySource {
    void Attach(ISettingsWindowObserver formObserver);
    ISettingsWindowPane WindowPane { get; }
    void ApplySettings(SettingsFormSettings settings);
  }
}
