using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data.Listeners
{
    /// <summary>
    /// Defines the interface for class that wants to listen Quote updates
    /// </summary>
    public interface IQuotesListener
    {
        /// <summary>
        /// Request L2 quote snapshot for concrete ticker
        /// </summary>
        /// <param name="l2QuoteSnapShot">incoming message</param>
        void HandleL2QuoteSnapShot(L2QuoteSnapShot l2QuoteSnapShot);

        /// <summary>
        /// Request L2 quote snapshot from history
        /// </summary>
        /// <param name="historyResponse">incoming message</param>
        void HandleL2QuoteSnapShot(PrintsHistoryResponse historyResponse);
    }
}
