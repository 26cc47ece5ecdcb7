using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientApi.Exec.Events;

namespace Jalvivex.ClientApi.Exec
{
    /// <summary>
    /// Order and position operations for one trader, identified by TraderId.
    /// </summary>
    public interface IExecutionService
    {
        string TraderId { get; }

        /// <summary>
        /// Replaces the order with new limit and stop prices.
        /// </summary>
        void ReplaceOrder(string oldOrderId, double newPrice, double newStopPrice);

        void CancelActiveOrders();
        /// <summary>
        /// Cancels all active orders for concrete ticker
        /// </summary>
        /// <param name="ticker">Ticker to cancel orders for</param>
        /// <param name="segmentId">Id of segment to cancel orders for</param>
        /// <returns>true if there any active orders for that ticker</returns>
        bool CancelActiveOrders(string ticker, System.Guid segmentId);

        /// <summary>
        /// Cancels all active orders for concrete ticker
        /// </summary>
        /// <param name="ticker">Ticker to cancel orders for</param>
        /// <param name="segmentId">Id of segment to cancel orders for</param>
        /// <param name="orderSide">order side for filtering</param>
        void CancelActiveOrders(string ticker, System.Guid segmentId, params Side[] orderSide);

        /// <summary>
        /// Cancels worse active orders by side
        /// </summary>
        /// <param name="ticker">Ticker to cancel orders for</param>
        /// <param name="segmentId">Id of segment to cancel orders for</param>
        /// <param name="orderSides">order sides for filtering</param>
        void CancelBestActiveOrders(string ticker, Guid segmentId, params Side[] orderSides);

        /// <summary>
        /// Cancels a single order, given either as an order object or by its id.
        /// </summary>
        void CancelOrder(IReadonlyOrder order);
        void CancelOrderById(string id);

        /// <summary>
        /// Cancel the earliest or the latest active order placed for the ticker in the segment.
        /// </summary>
        void CancelFirst(string ticker, System.Guid segmentId);
        void CancelLast(string ticker, System.Guid segmentId);

        /// <summary>
        /// Covers LONG and SHORT positions
        /// </summary>
        /// <returns>Returns dictionary, where Key - tickers that had not been closed, Value - cause of rejection</returns>
        Dictionary<TickerInSegment, RejectReasons> CoverAll();
        /// <summary>
        /// Covers only one side of position: LONG or SHORT
        /// </summary>
        /// <param name="side">Side to cover</param>
        /// <returns>Returns dictionary, where Key - tickers that had not been closed, Value - cause of rejection</returns>
        Dictionary<TickerInSegment, RejectReasons> CoverAll(PositionSide side);
        /// <summary>
        /// Returns null when the cover order was not rejected.
        /// </summary>
        RejectReasons? CoverPositionForTicker(string ticker, System.Guid segmentId);

        event EventHandler<PositionChangedEventArgs> PositionChanged;
        event EventHandler<OrderUpdatedEventArgs> OrderUpdated;
        event EventHandler<OrderExecutionArrivedEventArgs> OrderExecutionArrived;

        /// <summary>
        /// Builds a request for the symbol and segment; it is not sent until SendOrder is called.
        /// </summary>
        OrderRequest CreateOrderRequest(string symbol, System.Guid segmentId);
        void SendOrder(OrderRequest orderRequest);
    }
}
