/*
 * Ui side of the bid/ask view model, with three IsAsync refresh calls: bid only, ask only, or both
 * together.
 */
using System.Runtime.CompilerServices;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    public interface IBidAskControlViewModelUI
    {
        [IsAsync]
        void UpdateBid();

        [IsAsync]
        void UpdateAsk();

        [IsAsync]
        void UpdateBidAsk();
    }
}
