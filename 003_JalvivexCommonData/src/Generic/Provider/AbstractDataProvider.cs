/*
 * Base for history data providers: subclasses supply typed range fetching, update subscription and
 * decimal-digit lookup, and this class derives the general and combined operations from them.
 * GetDataPoints and SubscribeForPointUpdates adapt typed results and updates to the general point
 * interface. GetDataAndUpdates hands the provider to a subscription context, which fetches a
 * snapshot first and subscribes to updates only after that snapshot is handled. Settings are kept
 * exactly as passed to the constructor.
 */
namespace Jalvivex.Common.Data.Generic.Provider
{
	using System;
	using System.Threading.Tasks;
	using Jalvivex.Common.Data.Generic.Points;
	using Jalvivex.Common.Data.Generic.Provider.Request;
	using Jalvivex.Common.Data.Generic.Subscription;
	using Jalvivex.Common.Threading.Tasks;

	#pragma warning disable 1591
	public abstract class AbstractDataProvider<TX, TDataPoint, TSettings> : IHistoryDataProvider<TX, TDataPoint, TSettings>
			where TX : IComparable
			where TDataPoint : IDataPoint<TX>
			where TSettings : IDataProviderSettings
	{
		public abstract CancelableTask<IDataResult<TX, TDataPoint>> GetData(TX from, TX to);

		public abstract IDisposable SubscribeForUpdates(Action<IPointUpdateData<TX, TDataPoint>> pointHandler);

		public abstract IDisposable GetDecimalDigits(DecimalDigitsHandler<TX> dataHandler);

		private readonly Type xType = typeof (TX);

		private readonly Type dataPointType = typeof (TDataPoint);

		private readonly TSettings settings;

		protected AbstractDataProvider(TSettings settings)
		{
			this.settings = settings;
		}

		public CancelableTask<IDataResult<TX>> GetDataPoints(TX from, TX to)
		{
			// With OnlyOnRanToCompletion, the cast to the general result runs only after a
			// successful fetch.
			return GetData(from, to).ContinueWith(task => (IDataResult<TX>) task.Result, TaskContinuationOptions.OnlyOnRanToCompletion);
		}

		public IDisposable SubscribeForPointUpdates(Action<IPointUpdateData<TX, IDataPoint<TX>>> pointHandler)
		{
			// Each typed update is wrapped rather than copied, so the handler reads the same
			// record through the general interface.
			return SubscribeForUpdates((IPointUpdateData<TX, TDataPoint> pointData) => pointHandler(new PointDataWrapper<TX, TDataPoint>(pointData)));
		}

		public IDataSubscriptionHandle GetDataAndUpdates(
				TX snapshotFrom,
				TX snapshotTo,
				Action<IDataResult<TX, TDataPoint>> snapshotHandler,
				Action<IPointUpdateData<TX, TDataPoint>> updateHandler,
				Action cancelHandler)
		{
			DataSubscriptionContext<TX, TDataPoint> context = new DataSubscriptionContext<TX, TDataPoint>(this, snapshotFrom, snapshotTo, snapshotHandler, updateHandler, cancelHandler);
			// The context starts the snapshot fetch in its constructor, so the request is already
			// under way when the handle is returned.
			return context.SubscriptionHandle;
		}

		public virtual TSettings Settings
		{
			get { return this.settings; }
		}

		public Type XType
		{
			get { return this.xType; }
		}

		public Type DataPointType
		{
			get { return this.dataPointType; }
		}
	}
	#pragma warning restore 1591
}
