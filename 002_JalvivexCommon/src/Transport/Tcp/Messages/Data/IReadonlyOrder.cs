/*
 * Read-only view of an order tied to a segment, market and trader: its terms, status with reject
 * reason and message, executed quantity and price, times and routing; Clone returns an Order.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public interface IReadonlyOrder : ISegmentMarketAndTraderRelated
	{
		string Id { get; }
		string Symbol { get; }
		long Qty { get; }
		long DisplayQty { get; }
		Side Side { get; }
		OrderType OrderType { get; }
		double Price { get; }
		double TriggerPrice { get; }
		OrderStatus Status { get; }
		RejectReasons RejectReason { get; }
		LocalizedString RejectMessage { get; }
		long ExecutedQty { get; }
		double ExecPrice { get; }
		DateTime UpdateTime { get; }
		DateTime PlaceTime { get; }
		string Destination { get; }
		Guid ExchangeOrderId { get; }
		long RemainingQty { get; }
		bool IsActive { get; }
		Order Clone();
	}
}
