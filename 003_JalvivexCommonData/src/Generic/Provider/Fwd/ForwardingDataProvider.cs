/*
 * Derives one data series from another provider's series by converting coordinates and points.
 * Range requests map both bounds to the parent's X type, fetch from the parent, then convert the
 * result in a continuation. Update subscriptions wrap the parent's updates in the same way, and
 * decimal-digit queries are relayed with this provider substituted as the source. The parent is
 * reached through a component creator, which either resolves it on first use or holds an instance
 * passed in. Subclasses supply ConvertX and ConvertPoint, and any point that converts to null is
 * dropped.
 */
namespace Jalvivex.Common.Data.Generic.Provider.Fwd
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Jalvivex.Common.Data.Generic.Points;
	using Jalvivex.Common.Data.Generic.Provider.Request;
	using Jalvivex.Common.Threading.Tasks;
	using Jalvivex.Common.Utils.LazyCreation;

	#pragma warning disable 1591
	public abstract class ForwardingDataProvider<TX, TDataPoint, TParentX, TParentDataPoint, TParentDataProvider, TSettings>
			: AbstractDataProvider<TX, TDataPoint, TSettings>
			where TX : IComparable
			where TDataPoint : struct, IDataPoint<TX>
			where TParentX : IComparable
			where TParentDataPoint : struct, IDataPoint<TParentX>
			where TParentDataProvider : IDataProvider<TParentX, TParentDataPoint>
			where TSettings : IDataProviderSettings
	{
		/// <summary>
		/// Read through Component at every call rather than at construction, so a lazily created
		/// parent is resolved only when a request or subscription first needs it.
		/// </summary>
		private readonly IComponentCreator<TParentDataProvider> parentDataProvider;

		protected ForwardingDataProvider(TSettings settings, IComponentCreator<TParentDataProvider> parentDataProvider) : base(settings)
		{
			this.parentDataProvider = parentDataProvider;
		}

		/// <summary>
		/// Resolves the parent through the history manager from its settings, on first use.
		/// </summary>
		protected ForwardingDataProvider(TSettings settings, IDataProviderSettings parentProviderSettings, IHistoryDataManager historyDataManager)
			: this(settings, new LazyCreator<TParentDataProvider>(() => historyDataManager.GetProvider<TParentDataProvider>(parentProviderSettings)))
		{
		}

		protected ForwardingDataProvider(TSettings settings, TParentDataProvider parentDataProvider)
			: this(settings, new ComponentContainer<TParentDataProvider>(parentDataProvider))
		{
		}

		/// <summary>
		/// Returning null drops the point, both from fetched results and from forwarded updates.
		/// </summary>
		protected abstract Nullable<TDataPoint> ConvertPoint(TParentDataPoint parentPoint);

		protected abstract TParentX ConvertX(TX x);

		/// <summary>
		/// Because this is an iterator, ConvertPoint runs only as the caller enumerates the result,
		/// and each new enumeration converts the parent points again.
		/// </summary>
		protected virtual IEnumerable<TDataPoint> ConvertPointList(IEnumerable<TParentDataPoint> parentPoints, CancellationToken cancellationToken)
		{
			foreach (TParentDataPoint parentPoint in parentPoints)
			{
				Nullable<TDataPoint> convertedPoint = ConvertPoint(parentPoint);

				if (convertedPoint.HasValue)
				{
					yield return convertedPoint.Value;
				}
			}
		}

		public override CancelableTask<IDataResult<TX, TDataPoint>> GetData(TX from, TX to)
		{
			var parentTask = GetParentTask(from, to);
			return GetConvertingTask(parentTask);
		}

		protected virtual CancelableTask<IDataResult<TParentX, TParentDataPoint>> GetParentTask(TX from, TX to)
		{
			// Both bounds go through ConvertX, so the parent is asked for the range that
			// corresponds to the requested one in its own coordinates.
			return this.parentDataProvider.Component.GetData(ConvertX(from), ConvertX(to));
		}

		protected virtual CancelableTask<IDataResult<TX, TDataPoint>> GetConvertingTask(CancelableTask<IDataResult<TParentX, TParentDataPoint>> retrievalTask)
		{
			return retrievalTask.ContinueWith(
				(Task<IDataResult<TParentX, TParentDataPoint>> t, CancellationToken ct) => ConvertResult(t.Result, ct),
				TaskContinuationOptions.OnlyOnRanToCompletion);
		}

		protected virtual IDataResult<TX, TDataPoint> ConvertResult(IDataResult<TParentX, TParentDataPoint> parentResult, CancellationToken cancellationToken)
		{
			var convertedPoints = parentResult.Data != null ? ConvertPointList(parentResult.Data, cancellationToken) : null;
			// Checked after the lazy sequence is built but before the result is returned, so
			// cancellation requested up to here discards the result, while later cancellation does
			// not stop enumeration.
			cancellationToken.ThrowIfCancellationRequested();
			// The parent's result type passes through unchanged, and a null parent Data stays
			// null.
			return new DataResult<TX, TDataPoint>(parentResult.ResultType, convertedPoints);
		}

		public override IDisposable SubscribeForUpdates(Action<IPointUpdateData<TX, TDataPoint>> pointHandler)
		{
			return this.parentDataProvider.Component.SubscribeForUpdates(
				(IPointUpdateData<TParentX, TParentDataPoint> pointData) => ForwardPointUpdate(pointData, pointHandler));
		}

		protected virtual void ForwardPointUpdate(IPointUpdateData<TParentX, TParentDataPoint> pointData, Action<IPointUpdateData<TX, TDataPoint>> pointHandler)
		{
			Nullable<TDataPoint> potentialDataPoint = ConvertPoint(pointData.DataPoint);

			// Updates whose point does not convert are dropped without calling the handler.
			if (potentialDataPoint != null)
			{
				pointHandler(new ForwardedPointUpdateData<TX, TDataPoint>((TDataPoint) potentialDataPoint, pointData.Action));
			}
		}

		public override IDisposable GetDecimalDigits(DecimalDigitsHandler<TX> dataHandler)
		{
			// The parent's provider argument is replaced with this, so the handler sees the
			// forwarding provider as the source; the digit counts pass through unchanged.
			return this.parentDataProvider.Component.GetDecimalDigits((IDataProvider<TParentX> provider, int xDigits, int yDigits) => dataHandler(this, xDigits, yDigits));
		}
	}
	#pragma warning restore 1591
}
