/*
 * Carries whether an ended subscription was still waiting for its snapshot, so the listener knows
 * to cancel the fetch rather than dispose an update subscription.
 */
namespace Jalvivex.Common.Data.Generic.Subscription
{
	using System;

	#pragma warning disable 1591
	public class DataUnsubscriptionEventArgs : EventArgs
	{
		private readonly bool unsubscribeFromSnapshot;

		public DataUnsubscriptionEventArgs(bool unsubscribeFromSnapshot)
		{
			this.unsubscribeFromSnapshot = unsubscribeFromSnapshot;
		}

		public bool UnsubscribeFromSnapshot
		{
			get { return this.unsubscribeFromSnapshot; }
		}
	}
	#pragma warning restore 1591
}
