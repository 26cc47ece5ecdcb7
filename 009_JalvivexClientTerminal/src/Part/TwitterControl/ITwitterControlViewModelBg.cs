/*
 * Background-side call of the Twitter view model: SetTickerImpl, tagged IsAsync.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.TwitterControl {
  public interface ITwitterControlViewModelBg {
    [IsAsync]
    void SetTickerImpl(string newTicker);
  }
}
