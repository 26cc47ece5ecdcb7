/*
 * Order is the bus message for an order's full state: identity, quantities, prices, status, reject
 * details and timestamps. Static status lists classify orders as active or inactive, and the
 * remaining and signed remaining quantities are derived from Qty and ExecutedQty. Status changes
 * go through TryUpdateStatus, which defers to the status transition rules. SetRejected forces a
 * rejection and stamps the current market-local time.
 */
using ProtoBuf;
using System;
using System.Linq;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Time;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.Order)]
	[BusOptional]
	public class Order : BaseSymbolRelatedMessage, IReadonlyOrder, ISegmentMarketAndTraderRelated, ISegmentRelated, IMarketAndTraderRelated, IMarketRelated, ITraderRelated
	{
		/// <summary>
		/// Statuses in which an order is no longer considered active; ActiveStatuses is built from
		/// this list.
		/// </summary>
		public static readonly OrderStatus[] InactiveStatuses = new OrderStatus[6]
		{
			OrderStatus.Rejected,
			OrderStatus.PendingCancel,
			OrderStatus.Canceled,
			OrderStatus.Expired,
			OrderStatus.Filled,
			OrderStatus.Triggered
		};

		/// <summary>
		/// Every enum value not in InactiveStatuses. This initializer reads InactiveStatuses, so it
		/// must stay declared after it; otherwise that list would still be null here.
		/// </summary>
		public static readonly OrderStatus[] ActiveStatuses = Enum.GetValues(typeof(OrderStatus)).Cast<OrderStatus>().Where(delegate(OrderStatus status)
		{
			OrderStatus[] inactiveStatuses = InactiveStatuses;
			return !inactiveStatuses.Contains(status);
		})
			.ToArray();

		/// <summary>
		/// Guid.Empty marks an exchange order id that has not been assigned yet.
		/// </summary>
		public static readonly Guid UnsetExchangeOrderId = Guid.Empty;

		[ProtoMember(1)]
		public string Id { get; set; }

		[ProtoMember(2)]
		public override string Symbol { get; set; }

		[ProtoMember(3)]
		public long Qty { get; set; }

		[ProtoMember(4)]
		public long DisplayQty { get; set; }

		[ProtoMember(5)]
		public Side Side { get; set; }

		[ProtoMember(6)]
		public OrderType OrderType { get; set; }

		[ProtoMember(7)]
		public double Price { get; set; }

		[ProtoMember(8)]
		public double TriggerPrice { get; set; }

		[ProtoMember(9)]
		public OrderStatus Status { get; set; }

		[ProtoMember(10)]
		public RejectReasons RejectReason { get; set; }

		[ProtoMember(11)]
		public LocalizedString RejectMessage { get; set; }

		[ProtoMember(12)]
		public long ExecutedQty { get; set; }

		[ProtoMember(13)]
		public double ExecPrice { get; set; }

		[ProtoMember(14)]
		public DateTime UpdateTime { get; set; }

		[ProtoMember(15)]
		public DateTime PlaceTime { get; set; }

		[ProtoMember(17)]
		public string Destination { get; set; }

		[ProtoMember(18)]
		public string TraderId { get; set; }

		[ProtoMember(20)]
		public Currencies Currency { get; set; }

		[ProtoMember(21)]
		public OrderDependency[] OrderDependencies { get; set; }

		[ProtoMember(22)]
		public Guid SegmentId { get; set; }

		[ProtoMember(23)]
		public Guid ExchangeOrderId { get; set; }

		[ProtoMember(24)]
		public int UserId { get; set; }

		/// <summary>
		/// Sets ExchangeOrderId to the unset marker; a deserialized value replaces it.
		/// </summary>
		public Order()
		{
			ExchangeOrderId = UnsetExchangeOrderId;
		}

		public override string ToString()
		{
			// The reject message is included only when it is non-empty.
			string text = (!LocalizedString.IsNullOrEmpty(RejectMessage) ? $"RejectMessage={RejectMessage}, " : "");
			return "[OrderID=" + Id + ", " + $"ExchangeOrderId = {ExchangeOrderId}, " + $"TraderId={TraderId}, " + $"Symbol={Symbol}, " + $"SegmentId={SegmentId}, " + $"OrderType={OrderType}, " + $"Side={Side}, " + $"Destination={Destination}, " + $"Qty={Qty}, " + $"DisplayQty={DisplayQty}, " + $"ExecutedQty = {ExecutedQty}, " + $"Price={Price}, " + $"TriggerPrice={TriggerPrice}, " + $"Status={Status}, " + text + $"PlaceTime={PlaceTime}, " + $"UpdateTime={UpdateTime}]";
		}

		/// <summary>
		/// Shallow copy; the OrderDependencies array and RejectMessage are shared with the
		/// original.
		/// </summary>
		public Order Clone()
		{
			return (Order)MemberwiseClone();
		}

		/// <summary>
		/// For example, Qty 500 with ExecutedQty 200 gives 300.
		/// </summary>
		public long RemainingQty => Qty - ExecutedQty;

		/// <summary>
		/// Every side other than Buy, including any short side, is returned as negative, so 300
		/// remaining on a sell gives -300.
		/// </summary>
		public long SignedRemainingQty
		{
			get
			{
				if (Side != Side.Buy)
				{
					return -1 * RemainingQty;
				}
				return RemainingQty;
			}
		}

		/// <summary>
		/// An explicit list kept separately from ActiveStatuses, so a status added to the enum
		/// becomes active automatically but is not executable until it is listed here.
		/// </summary>
		public bool CanBeExecuted
		{
			get
			{
				OrderStatus status = Status;
				if (status == OrderStatus.New || status == OrderStatus.PendingNew || status == OrderStatus.PartiallyFilled || status == OrderStatus.Accepted || status == OrderStatus.AcceptedForBidding || status == OrderStatus.Adjusted || status == OrderStatus.Statused || status == OrderStatus.Sending || status == OrderStatus.Queued)
				{
					return true;
				}
				return false;
			}
		}

		public bool IsActive => ActiveStatuses.Contains(Status);

		/// <summary>
		/// An update for a different order throws. Reject details are copied only when the
		/// transition was accepted and the new status is Rejected.
		/// </summary>
		public bool TryUpdateStatus(OrderStatusUpdate message)
		{
			if (message.OrderId != Id)
			{
				throw new ArgumentException("Can't update " + Id + " order by the update for the " + message.OrderId + " order");
			}
			bool result = TryUpdateStatus(message.NewStatus);
			if (result && message.NewStatus == OrderStatus.Rejected)
			{
				RejectReason = message.RejectReason;
				RejectMessage = message.RejectMessage;
			}
			return result;
		}

		/// <summary>
		/// The status changes only if the IsStatusChangeAllowed check passes; otherwise it is left
		/// as it was and false is returned.
		/// </summary>
		public bool TryUpdateStatus(OrderStatus newStatus)
		{
			bool flag = Status.IsStatusChangeAllowed(newStatus);
			if (flag)
			{
				Status = newStatus;
			}
			return flag;
		}

		/// <summary>
		/// Sets Rejected without the transition check; UpdateTime keeps its old value when no local
		/// time is found for the market.
		/// </summary>
		public void SetRejected(LocalizedString rejectMessage, MarketTimeService marketTimeService)
		{
			Status = OrderStatus.Rejected;
			RejectMessage = rejectMessage;
			DateTime? dateTime = marketTimeService.FindLocalTime(base.Market);
			if (dateTime.HasValue)
			{
				UpdateTime = dateTime.Value;
			}
		}

		/// <summary>
		/// The reason is assigned after the shared rejection logic has run.
		/// </summary>
		public void SetRejected(LocalizedString rejectMessage, RejectReasons reason, MarketTimeService marketTimeService)
		{
			SetRejected(rejectMessage, marketTimeService);
			RejectReason = reason;
		}
	}
}
