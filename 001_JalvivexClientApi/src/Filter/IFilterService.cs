/*
 * Adds and removes filter update listeners and sends filter subscription and unsubscription
 * requests.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Filters;

namespace Jalvivex.ClientApi.Filter
{
    public interface IFilterService
    {
        void AddListener(IFilterUpdatesListener listener);
        void RemoveListener(IFilterUpdatesListener listener);

        void SendFilterSubscriptionRequest(FilterSubscriptionRequest request);
        void SendFilterUnsubscriptionRequest(FilterUnsubscriptionRequest request);
    }
}
