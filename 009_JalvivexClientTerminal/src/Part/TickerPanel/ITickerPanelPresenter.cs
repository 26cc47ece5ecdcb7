/*
 * Presenter side of the ticker panel, raising TickerChanged with a ticker string.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.TickerPanel {
  public interface ITickerPanelPresenter {
    event Action<string> TickerChanged;
  }
}
