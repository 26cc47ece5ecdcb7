/*
 * Ticker panel view. Init takes the observer, and calling FocusTickerInput() with no arguments
 * passes a null character and clear = true.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.TickerPanel {
  public interface ITickerPanelView : IDisposable {
    void Init(ITickerPanelObserver observer);

    TickerPanelWpfViewModel ViewModel { get; }
    bool NotifyOnFocusChange { get; set; }
    bool InputFocused { get; }
    void FocusTickerInput(char? appendChar = null, bool clear = true);
  }
}
