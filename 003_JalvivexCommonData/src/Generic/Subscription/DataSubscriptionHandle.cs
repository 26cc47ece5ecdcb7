namespace Jalvivex.Common.Data.Generic.Subscription
{
	using System;

	#pragma warning disable 1591
	/// <summary>
	/// Sequences a snapshot-then-updates subscription and signals its owner through two events:
	/// when to start updates and what to tear down. The lock makes the unsubscribed and gotSnapshot
	/// flags change together with their events, so an unsubscribe lands either before the update
	/// subscription or after it, never in between.
	/// </summary>
	public class DataSubscriptionHandle<TDataSnapshot, TDataUpdate> : IDataSubscriptionHandleBackend<TDataSnapshot, TDataUpdate>, IDataSubscriptionHandle, IDisposable
	{
		private readonly Action<TDataSnapshot> snapshotHandler;
		private readonly Action<TDataUpdate> updateHandler;
		private readonly object subscriptionSync = new object();
		private bool unsubscribed;
		private bool gotSnapshot;

		public DataSubscriptionHandle(Action<TDataSnapshot> snapshotHandler, Action<TDataUpdate> updateHandler)
		{
			this.snapshotHandler = snapshotHandler;
			this.updateHandler = updateHandler;
		}

		public event EventHandler UpdateSubscription;

		private void OnUpdateSubscription()
		{
			UpdateSubscription?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler<DataUnsubscriptionEventArgs> Unsubscribed;

		private void OnUnsubscribed(bool unsubscribeFromSnapshot)
		{
			Unsubscribed?.Invoke(this, new DataUnsubscriptionEventArgs(unsubscribeFromSnapshot));
		}

		public void HandleSnapshot(TDataSnapshot snapshot)
		{
			// Runs outside the lock, so a slow snapshot handler doesn't block EndSubscription.
			this.snapshotHandler(snapshot);

			lock (this.subscriptionSync)
			{
				if (!this.unsubscribed)
				{
					OnUpdateSubscription();
					this.gotSnapshot = true;
				}
			}
		}

		public void HandleUpdate(TDataUpdate update)
		{
			this.updateHandler(update);
		}

		public void EndSubscription()
		{
			lock (this.subscriptionSync)
			{
				unsubscribed = true;
				// This is true while no snapshot has been handled, which tells the owner to cancel
				// the fetch instead of disposing the update subscription.
				OnUnsubscribed(!this.gotSnapshot);
			}
		}

		public void Dispose()
		{
			EndSubscription();
		}
	}
	#pragma warning restore 1591
}
