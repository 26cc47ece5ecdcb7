namespace Jalvivex.Common.Data.Subscription.Delayed
{
    /// <summary>
    /// Annoying subscription flipping overcoming class.
    /// </summary>
    public interface IDelayedUnsubscriptionManager
    {
        /// <summary>
        /// To stop everything.
        /// </summary>
        void Stop();

        /// <summary>
        /// To delay unsubscriptions
        /// </summary>
        /// <param name="feed">Feed to register</param>
        void RegisterFeed(IDelayedSubscriptionFeed feed);
    }
}
