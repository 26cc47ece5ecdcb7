using System;

namespace Jalvivex.Common.Data.Subscription.Delayed
{
    /// <summary>
    /// Interface for subscription feeds that has the ability to stop sending messages after
    /// the last message handler has been removed. Also solves some annoying subscription
    /// flipping situations by not actually removing message handlers (thus, not unsubscribing)
    /// until some time, announced by <see cref="UnsubscriptionDelay"/>
    /// </summary>
    public interface IDelayedSubscriptionFeed
    {
        /// <summary>
        /// Fired when Host components have got their first subscribers.
        /// </summary>
        event EventHandler GotSubscribers;

        /// <summary>
        /// Fired when Host components have lost all their subscribers.
        /// </summary>
        event EventHandler NoMoreSubscribers;

        /// <summary>
        /// Called by feed managers to register an unsubscribing.
        /// </summary>
        void DelayedUnsubscribe();

        /// <summary>
        /// How long the feed keeps its handlers after DelayedUnsubscribe is called before it really
        /// unsubscribes. A subscriber that comes back within this window reuses the running feed,
        /// so no unsubscribe and resubscribe churn reaches the provider.
        /// </summary>
        TimeSpan UnsubscriptionDelay { get; }
    }
}
