/*
 * Tray window view with a settable current content and top-left Point, plus read-only actual
 * height and width.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.Tray {
  public interface ITrayView : IWindowView, IWindowOperations, IActivatableView, IHotkeySource {
    ITrayContent CurrentContent { get; set; }
    Point TopLeft { get; set; }

    double ActualHeight { get; }
    double ActualWidth { get; }
  }
}
