using System;

namespace Jalvivex.Common.Data.Generic.Subscription
{
    /// <summary>
    /// Opaque abstraction interface for subscription handles
    /// </summary>
    /// <typeparam name="TDataSnapshot">Snapshot message type</typeparam>
    /// <typeparam name="TDataUpdate">Update message type</typeparam>
    internal interface IDataSubscriptionHandleBackend<in TDataSnapshot, in TDataUpdate>
    {
        /// <summary>
        /// Fired when the data provider needs to update the subscription. (e.g. changes symbol)
        /// </summary>
        event EventHandler UpdateSubscription;

        /// <summary>
        /// Fires when the subscription has been terminated. No more updates on this subscription handle is sent.
        /// </summary>
        event EventHandler<DataUnsubscriptionEventArgs> Unsubscribed;

        /// <summary>
        /// Hands down snapshot message to the subscription
        /// </summary>
        /// <param name="snapshot">data snapshot</param>
        void HandleSnapshot(TDataSnapshot snapshot);

        /// <summary>
        /// Hands down data update message to the subscription
        /// </summary>
        /// <param name="update">data update</param>
        void HandleUpdate(TDataUpdate update);
    }
}
