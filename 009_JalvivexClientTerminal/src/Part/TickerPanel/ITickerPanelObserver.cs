/*
 * Callbacks from the ticker panel: one for a ticker change and one for a change on Enter.
 */
namespace Jalvivex.ClientTerminal.Part.TickerPanel {
  public interface ITickerPanelObserver {
    void HandleTickerChanged(string newTicker);
    void HandleTickerChangedOnEnter(string newTicker);
  }
}
