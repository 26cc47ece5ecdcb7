using Jalvivex.Common.Transport.Tcp.Messages.Filters;

namespace Jalvivex.ClientApi.Filter
{
    /// <summary>
    /// Receives filter results from the filter server.
    /// </summary>
    public interface IFilterUpdatesListener
    {
        /// <summary>
        /// Filter update received from server
        /// </summary>
        /// <param name="update">incoming message</param>
        void HandleFilterUpdate(FilterResponse update);
    }
}
