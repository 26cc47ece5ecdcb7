namespace Jalvivex.ClientTerminal.Part.Settings.Window {
  /// <summary>
  /// What the settings window view is attached to; the presenter listens to the pane's events itself.
  /// </summary>
  public interface ISettingsWindowObserver {
  }
}
