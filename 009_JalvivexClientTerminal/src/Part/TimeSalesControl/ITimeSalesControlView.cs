/*
 * Time and sales control view that is settings-aware for the frontend settings. It offers
 * IsInvokeRequired with Invoke(Action), the WinForms-style pair for marshalling work.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public interface ITimeSalesControlView : ISettingsAware<ITimeSalesControlSettingsFrontend>, ISettingsAware {
    TimeSalesControlViewModel ViewModel { get; }
    bool IsInvokeRequired { get; }
    void Invoke(System.Action action);
  }
}
