/*
 * Ties a provider to a subscription handle so that a caller receives a snapshot of a range
 * followed by live updates. The constructor starts the snapshot fetch at once and, when it
 * completes successfully, passes the result to the handle. The handle then raises
 * UpdateSubscription, which subscribes to the provider's updates and routes them back through the
 * handle. Ending the subscription either cancels the pending snapshot or disposes the update
 * subscription, depending on whether a snapshot had already been handled.
 */
namespace Jalvivex.Common.Data.Generic.Subscription
{
	using System;
	using System.Threading.Tasks;
	using Jalvivex.Common.Data.Generic.Points;
	using Jalvivex.Common.Data.Generic.Provider;
	using Jalvivex.Common.Data.Generic.Provider.Request;
	using Jalvivex.Common.Threading.Tasks;

	#pragma warning disable 1591
	public class DataSubscriptionContext<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
	{
		private readonly IDataProvider<TX, TDataPoint> dataProvider;
		private readonly CancelableTask<IDataResult<TX, TDataPoint>> snapshotRequest;
		private readonly DataSubscriptionHandle<IDataResult<TX, TDataPoint>, IPointUpdateData<TX, TDataPoint>> subscriptionHandle;
		/// <summary>
		/// Set only in the UpdateSubscription handler, so it stays null until the snapshot has been
		/// handled.
		/// </summary>
		private IDisposable updateSubscriptionHandle;

		public DataSubscriptionContext(
				IDataProvider<TX, TDataPoint> dataProvider,
				TX snapshotFrom,
				TX snapshotTo,
				Action<IDataResult<TX, TDataPoint>> snapshotHandler,
				Action<IPointUpdateData<TX, TDataPoint>> updateHandler,
				Action snapshotCancelHandler)
		{
			if (dataProvider == null)
			{
				throw new ArgumentNullException("dataProvider");
			}

			this.dataProvider = dataProvider;

			this.snapshotRequest = dataProvider.GetData(snapshotFrom, snapshotTo);
			this.subscriptionHandle = new DataSubscriptionHandle<IDataResult<TX, TDataPoint>, IPointUpdateData<TX, TDataPoint>>(snapshotHandler, updateHandler);
			this.subscriptionHandle.UpdateSubscription += OnSubscriptionHandleUpdateSubscription;
			this.subscriptionHandle.Unsubscribed += OnSubscriptionHandleUnsubscribed;

			// Runs only after the fetch completes successfully, so a faulted or canceled fetch
			// never reaches the snapshot handler.
			Task snapshotHandlingTask = this.snapshotRequest.Task.ContinueWith(task => this.subscriptionHandle.HandleSnapshot(task.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
			if (snapshotCancelHandler != null)
			{
				// Attached to the handling task rather than to the fetch: when the fetch is
				// canceled or faults, the continuation above is itself canceled, and that
				// cancellation triggers this handler.
				snapshotHandlingTask.ContinueWith(prevTask => snapshotCancelHandler(), TaskContinuationOptions.OnlyOnCanceled);
			}
		}

		private void OnSubscriptionHandleUpdateSubscription(object sender, EventArgs eventArgs)
		{
			this.updateSubscriptionHandle = this.dataProvider.SubscribeForUpdates(this.subscriptionHandle.HandleUpdate);
		}

		private void OnSubscriptionHandleUnsubscribed(object sender, DataUnsubscriptionEventArgs args)
		{
			if (args.UnsubscribeFromSnapshot)
			{
				this.snapshotRequest.Cancel();
			}
			else
			{
				this.updateSubscriptionHandle.Dispose();
			}
		}

		public IDataSubscriptionHandle SubscriptionHandle
		{
			get { return this.subscriptionHandle; }
		}
	}
	#pragma warning restore 1591
}
