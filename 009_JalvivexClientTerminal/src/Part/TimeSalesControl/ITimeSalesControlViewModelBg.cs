/*
 * Background-side handlers of the time and sales view model, one each for level 1 quotes, bid/ask
 * quotes and market prints. Each has the (sender, args) shape of EventHandler<T>, and all are
 * tagged IsAsync.
 */
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public interface ITimeSalesControlViewModelBg {
    [IsAsync]
    void OnModelNewLevel1Quote(object sender, Level1QuoteEventArgs args);
    [IsAsync]
    void OnModelNewBidAskQuote(object sender, BidAskQuoteEventArgs args);
    [IsAsync]
    void OnModelNewMarketPrint(object sender, MarketPrintEventArgs args);
  }
}
