namespace Jalvivex.Common.Data.Subscription.InterfaceBased
{
    /// <summary>
    /// Client side interface for receiving updates from a subscription based data provider
    /// </summary>
    /// <typeparam name="TData">Data type to handle</typeparam>
    public interface IDataHandler<in TData>
    {
        /// <summary>
        /// One of the messages handling methods.
        /// </summary>
        /// <param name="data">An update/data pair</param>
        void HandleData(TData data);
    }
}
