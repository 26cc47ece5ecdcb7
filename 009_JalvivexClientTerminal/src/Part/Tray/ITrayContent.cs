/*
 * Content shown in the tray, with a settable size and a settable visibility manager.
 */
namespace Jalvivex.ClientTerminal.Part.Tray {
  public interface ITrayContent {
    ITrayContentVisibilityManager VisibilityManager { get; set; }
    double Width { get; set; }
    double Height { get; set; }
  }
}
