namespace Jalvivex.Common.Data.Subscription
{
    /// <summary>
    /// Message handler for incoming messages
    /// </summary>
    /// <typeparam name="TMessage">Type of the incoming messages</typeparam>
    /// <param name="message">Message object</param>
    public delegate void MessageHandler<in TMessage>(TMessage message);

    /// <summary>
    /// Generic interface for handling incoming messages from somewhere in a callback manner
    /// </summary>
    /// <typeparam name="TMessage">Type of the incoming message pieces</typeparam>
    public interface ISubscriptionSource<out TMessage>
    {
        /// <summary>
        /// Adds a message handler callback to this source. Message flow will be triggered when the first
        /// callback is set
        /// </summary>
        /// <param name="handler">Handler (callback method) to add</param>
        /// <returns>If handler callback chain is already in state of running</returns>
        bool AddHandler(MessageHandler<TMessage> handler);

        /// <summary>
        /// Removes a handler from this message source. This will trigger sending an unsubscription
        /// request to the message provider
        /// </summary>
        /// <param name="handler">Handler (callback method) to remove</param>
        /// <returns>If the message feed is already stopped because of the last unsubscription event</returns>
        bool RemoveHandler(MessageHandler<TMessage> handler);
    }
}
