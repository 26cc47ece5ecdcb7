/*
 * Total position row view. Attach takes an observer, the TotalPositionRow model and an activator;
 * Detach takes nothing; and ApplySettings takes the frontend settings.
 */
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl {
  public interface ITotalPositionRowControlView {
    void Attach(ICommonRowControlObserver observer, TotalPositionRow model, IActivator activator);
    void Detach();
    void ApplySettings(ITotalPositionRowControlSettingsFrontend settings);
  }
}
