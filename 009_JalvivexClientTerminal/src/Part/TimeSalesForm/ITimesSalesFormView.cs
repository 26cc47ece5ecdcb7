/*
 * Time and sales window view built on the window, activation and hotkey contracts. It exposes its
 * view model, applies TimeSalesFormSettings, and hands out its ticker panel, control and linker
 * views through getter methods.
 */
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.TimeSalesControl;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm {
  public interface ITimesSalesFormView : IWindowView, IWindowOperations, IActivatableView, IHotkeySource {
    TimeSalesFormViewModel ViewModel { get; }
    void ApplySettings(TimeSalesFormSettings settings);
    ITickerPanelView GetTickerControl();
    ITimeSalesControlView GetTimeSalesControlView();
    ILinkerControlView GetLinkerControlView();
  }
}
