/*
 * Settings-aware Twitter window view. It exposes its linker control, ticker selector and Twitter
 * control as concrete view types, so callers reach them without going through interfaces.
 */
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.TwitterControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.TwitterForm {
  public interface ITwitterFormView : IWindowView, IWindowOperations, IActivatableView, IHotkeySource, ISettingsAwareForm {
    LinkerControlView LinkerControl { get; }
    TickerPanelWpfView TickerSelector { get; }
    TwitterControlView TwitterView { get; }
  }
}
