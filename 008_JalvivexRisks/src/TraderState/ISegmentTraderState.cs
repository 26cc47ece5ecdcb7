/*
 * Mutable trader state that adds parameter updates, order add-or-update with notification, reset,
 * an order existence check and disposal to the read-only view.
 */
namespace Jalvivex.Risks.TraderState
{
    using System;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

    public interface ISegmentTraderState : IReadonlyTraderState, IDisposable
    {
        void UpdateTradingParameters(ITradingParameters newTradingParameters);

        void AddOrUpdateOrderAndNotify(Order order);

        void Reset();
      
        bool IsOrderExists(string orderId);
    }
}
