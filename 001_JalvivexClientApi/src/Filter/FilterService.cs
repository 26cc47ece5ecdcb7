/*
 * Responses reach Handle only after Subscribe, and only when their headers mark them as coming
 * from the filter server channel. Requests go out through the two send methods without waiting for
 * any reply. Listeners are kept in a list guarded by locking that list.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;
using NLog;

namespace Jalvivex.ClientApi.Filter
{
    /// <summary>
    /// Sends filter subscriptions to the filter server and hands every filter response to all
    /// listeners; each listener picks its own responses by request id.
    /// </summary>
    public class FilterService : IFilterService, IMessageHandler<FilterResponse>
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IBus bus;
        /// <summary>
        /// A List keeps duplicates: a listener added twice gets each response twice, and
        /// RemoveListener takes away one entry.
        /// </summary>
        private readonly List<IFilterUpdatesListener> listeners = new List<IFilterUpdatesListener>();

        public FilterService(IBus bus)
        {
            this.bus = bus;
        }

        public void Subscribe()
        {
            bus.Subscribe<FilterResponse>(this, IsFromFilterServer);
        }

        public void Unsubscribe()
        {
            bus.Unsubscribe<FilterResponse>(this, IsFromFilterServer);
        }

        private static bool IsFromFilterServer(IDictionary<string, string[]> headers)
        {
            return headers.IsFrom(ChannelNames.FilterServerChannel);
        }

        public void AddListener(IFilterUpdatesListener listener)
        {
            lock (listeners)
            {
                listeners.Add(listener);
            }
        }

        public void RemoveListener(IFilterUpdatesListener listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        public void SendFilterSubscriptionRequest(FilterSubscriptionRequest request)
        {
            bus.SendTo(request, ChannelNames.FilterServerChannel);
            // Logged after the send, so the entry appears only if SendTo returned without
            // throwing.
            logger.Debug("FilterSubscriptionRequest sent to FilterServer ({0})", request);
        }

        public void SendFilterUnsubscriptionRequest(FilterUnsubscriptionRequest request)
        {
            bus.SendTo(request, ChannelNames.FilterServerChannel);
            logger.Debug("FilterUnsubscriptionRequest sent to FilterServer ({0})", request);
        }

        public void Handle(FilterResponse message, IDictionary<string, string[]> headers)
        {
            IFilterUpdatesListener[] copy;
            // Listeners are called outside the lock, so they may add or remove listeners.
            lock (listeners)
            {
                copy = listeners.ToArray();
            }
            foreach (var listener in copy)
            {
                // A listener that throws stops the loop, so the listeners after it do not get this
                // response.
                listener.HandleFilterUpdate(message);
            }
        }
    }
}
