/*
 * Order description whose id, symbol, market and segment are fixed by the constructor. Quantity,
 * display quantity, side, type, prices and destination are public fields that are set afterwards.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Exec
{
    public class OrderRequest
    {
        private readonly string _orderId;
        private readonly string _symbol;
        private readonly MajorMarkets _market;
        private readonly Guid _segmentId;

        public OrderRequest(string orderId, string symbol, MajorMarkets market, Guid segmentId)
        {
            _orderId = orderId;
            _symbol = symbol;
            _market = market;
            _segmentId = segmentId;
        }

        public long Qty;
        public long DisplayQty;
        public Side Side;
        public string OrderId => _orderId;

        public string Symbol => _symbol;

        public Guid SegmentId => _segmentId;

        public OrderType OrderType;
        public double Price;
        public double TriggerPrice;
        public string Destination;
        /// <summary>
        /// Created empty for each instance, and the property returns this same dictionary, so
        /// callers add dependencies directly through OrderDependencies.
        /// </summary>
        readonly Dictionary<string, OrderDependencyType> _orderDependencies = new Dictionary<string, OrderDependencyType>();

        public Dictionary<string, OrderDependencyType> OrderDependencies => _orderDependencies;

        public MajorMarkets Market => _market;
    }
}
