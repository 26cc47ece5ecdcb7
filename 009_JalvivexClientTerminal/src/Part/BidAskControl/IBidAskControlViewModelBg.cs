/*
 * Bg side of the bid/ask view model, with one IsAsync handler whose signature matches an
 * EventHandler of BidAskQuoteEventArgs.
 */
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    public interface IBidAskControlViewModelBg
    {
        [IsAsync]
        void OnDataServiceBidAskQuote(object sender, BidAskQuoteEventArgs args);
    }
}
