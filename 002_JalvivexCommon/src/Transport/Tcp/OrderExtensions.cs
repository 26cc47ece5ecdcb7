/*
 * Extension helpers for orders. They classify the order type as limit or stop, format an order as
 * one delimited line, and decide whether a status transition is allowed. The transition check
 * ranks statuses by workflow weight: a move may not go to a lower weight, and final statuses
 * cannot be left. PartiallyFilled gets its own explicit list of allowed targets.
 */
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Tcp
{
	public static class OrderExtensions
	{
	    private const int FinalStatus = 100;

	    /// <summary>
	    /// Workflow rank per status; a transition is allowed only to an equal or higher rank.
	    /// Canceled, Expired and Rejected share FinalStatus (100), which the check treats as
	    /// terminal.
	    /// </summary>
	    private static readonly Dictionary<int, int> orderWorkflowWeights = new Dictionary<int, int>
	    {
	        {(int) Messages.Data.OrderStatus.New, 0},
	        {(int) Messages.Data.OrderStatus.NewByApi, 1},
	        {(int) Messages.Data.OrderStatus.NewPendingCancel, 2},

	        {(int) Messages.Data.OrderStatus.Filled, 10},
	        {(int) Messages.Data.OrderStatus.PartiallyFilled, 11},

	        {(int) Messages.Data.OrderStatus.PendingCancel, 20},

	        {(int) Messages.Data.OrderStatus.Completed, 90},

	        {(int) Messages.Data.OrderStatus.Canceled, FinalStatus},
	        {(int) Messages.Data.OrderStatus.Expired, FinalStatus},
	        {(int) Messages.Data.OrderStatus.Rejected, FinalStatus}
	    };

        public static bool IsLimit(this Messages.Data.IReadonlyOrder order)
        {
            // StopLimit counts as both a limit order here and a stop order in IsStop.
            return order.OrderType == Messages.Data.OrderType.LimitOnClose ||
                   order.OrderType == Messages.Data.OrderType.LimitOnOpen ||
                   order.OrderType == Messages.Data.OrderType.Limit ||
                   order.OrderType == Messages.Data.OrderType.StopLimit;
        }

		public static bool IsStop(this Messages.Data.IReadonlyOrder order)
		{
			return order.OrderType == Messages.Data.OrderType.Stop || 
				order.OrderType == Messages.Data.OrderType.StopLimit;
		}

        public static bool IsStatusChangeAllowed(this Messages.Data.IReadonlyOrder order, Messages.Data.OrderStatus newStatus)
		{
		    return IsStatusChangeAllowed(order.Status, newStatus);
        }

        public static bool IsStatusChangeAllowed(this Messages.Data.OrderStatus oldStatus, Messages.Data.OrderStatus newStatus)
        {
            // PartiallyFilled (weight 11) uses an explicit list instead of the weight rule. The
            // list allows Filled even though Filled weighs 10, and it refuses Completed and
            // Expired even though they weigh more.
            if (oldStatus == Messages.Data.OrderStatus.PartiallyFilled)
            {
                return newStatus == Messages.Data.OrderStatus.Rejected ||
                       newStatus == Messages.Data.OrderStatus.Canceled ||
                       newStatus == Messages.Data.OrderStatus.Filled ||
                       newStatus == Messages.Data.OrderStatus.PartiallyFilled ||
                       newStatus == Messages.Data.OrderStatus.PendingCancel;
            }

            int oldStatusWeight;
            // A status missing from the table has no rank, so any move away from it is allowed.
            if (!orderWorkflowWeights.TryGetValue((int)oldStatus, out oldStatusWeight))
            {
                return true;
            }

            // A final status can never change, not even to itself.
            if (oldStatusWeight == FinalStatus)
            {
                return false;
            }

            int newStatusWeight;
            // An unranked target is allowed from any non-final status.
            if (!orderWorkflowWeights.TryGetValue((int)newStatus, out newStatusWeight))
            {
                return true;
            }

            // For example, New (0) to Filled (10) is allowed, Filled (10) to New (0) is refused,
            // and Completed (90) to Canceled (100) is allowed. Equal weights pass, so a status may
            // move to itself.
            return newStatusWeight >= oldStatusWeight;
        }

        public static string ToString(this Messages.Data.IReadonlyOrder order, string splitter)
		{
		    // Fields come out in a fixed order, each followed by the splitter except the last,
		    // DisplayQty. UpdateTime is compacted to yyyyMMddHHmmss, for example 20240102030405.
		    return $"{order.UpdateTime:yyyyMMddHHmmss}{splitter}" +
		           order.Id + splitter +
                   order.Symbol + splitter +
		           $"{order.Side}{splitter}" +
		           $"{order.Qty}{splitter}" +
		           $"{order.Price}{splitter}" +
		           $"{order.OrderType}{splitter}" +
		           $"{order.TriggerPrice}{splitter}" +
		           $"{order.Status}{splitter}" +
		           $"{order.ExecPrice}{splitter}" +
                   order.Destination + splitter +
		           $"{order.ExecutedQty}{splitter}" +
		           $"{order.ExchangeOrderId}{splitter}" +
		           $"{order.DisplayQty}";
		}
	}
}
