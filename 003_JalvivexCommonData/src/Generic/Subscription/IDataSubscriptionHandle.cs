namespace Jalvivex.Common.Data.Generic.Subscription
{
    /// <summary>
    /// External handle object that will be used by clients to manage the subscription.
    /// </summary>
    public interface IDataSubscriptionHandle
    {
        /// <summary>
        /// Ends the subscription
        /// </summary>
        void EndSubscription();
    }
}
