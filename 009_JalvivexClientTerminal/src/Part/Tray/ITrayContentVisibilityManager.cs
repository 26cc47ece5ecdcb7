/*
 * Shows or hides a tray content; each content holds a reference back to a manager.
 */
namespace Jalvivex.ClientTerminal.Part.Tray {
  public interface ITrayContentVisibilityManager {
    void Show(ITrayContent content);
    void Hide(ITrayContent content);
  }
}
