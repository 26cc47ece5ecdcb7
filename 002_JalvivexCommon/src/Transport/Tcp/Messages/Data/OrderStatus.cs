/*
 * States of an order, listed from Unknown and New through sending, acceptance, fills and cancel
 * requests to Canceled, Expired and Rejected.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public enum OrderStatus
	{
		Unknown,
		New,
		PendingNew,
		NewByApi,
		NewPendingCancel,
		Sending,
		Queued,
		Accepted,
		AcceptedForBidding,
		Adjusted,
		Statused,
		Active,
		PartiallyFilled,
		Filled,
		PendingCancel,
		ReplaceRequestSent,
		Triggered,
		Completed,
		Canceled,
		Expired,
		Rejected
	}
}
