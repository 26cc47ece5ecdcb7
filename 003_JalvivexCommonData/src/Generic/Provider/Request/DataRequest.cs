namespace Jalvivex.Common.Data.Generic.Provider.Request
{
	using System;
	using System.Threading.Tasks;
	using Jalvivex.Common.Data.Generic.Points;
	using Jalvivex.Common.Threading.Tasks;

	#pragma warning disable 1591
	/// <summary>Self-contained data request holding all necessary information for fulfilling a data fetching operation.</summary>
	/// <typeparam name="TX">The type of the point coordinate along <coderef name="data point type" filename="/Jalvivex.CommonData/Generic/Points/DataPoint.cs" region="TXDef">the X-axis</coderef>.</typeparam>
	/// <typeparam name="TDataPoint">The data point type.</typeparam>
	public class DataRequest<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
	{
		private readonly DateTime requestTime = DateTime.UtcNow;
		private readonly Guid requestId = Guid.NewGuid();
		private readonly TX requestedStart;
		private readonly TX requestedEnd;
		private readonly TX missingStart;
		private readonly TX missingEnd;
		private readonly TX alignedRequestedStart;
		private readonly TX alignedRequestedEnd;
		/// <summary>
		/// The request owns one completion source; results are published once through SetResult.
		/// </summary>
		private readonly TaskCompletionSource<IDataResult<TX, TDataPoint>> taskCompletionSource = new TaskCompletionSource<IDataResult<TX, TDataPoint>>();
		private readonly CancelableTask<IDataResult<TX, TDataPoint>> resultTask;
		private readonly MultipleReferenceCancelableTask<IDataResult<TX, TDataPoint>> taskProxyProvider;

		public DataRequest(TX requestedStart, TX requestedEnd, TX missingStart, TX missingEnd, TX alignedRequestedStart, TX alignedRequestedEnd)
		{
			this.requestedStart = requestedStart;
			this.requestedEnd = requestedEnd;
			this.missingStart = missingStart;
			this.missingEnd = missingEnd;
			this.alignedRequestedStart = alignedRequestedStart;
			this.alignedRequestedEnd = alignedRequestedEnd;

			// One result task is shared by many callers, who each get their own proxy from
			// GetResultProxy.
			this.resultTask = new CancelableTask<IDataResult<TX, TDataPoint>>(this.taskCompletionSource);
			// The second argument is passed through as given; its effect belongs to the
			// multiple-reference task.
			this.taskProxyProvider = new MultipleReferenceCancelableTask<IDataResult<TX, TDataPoint>>(this.resultTask, true);
		}

		/// <summary>Creates a proxy for retrieved results.</summary>
		/// <returns>A proxy for the retrieved results.</returns>
		public CancelableTask<IDataResult<TX, TDataPoint>> GetResultProxy()
		{
			// Each caller gets a separate proxy so that one caller's cancel acts on its proxy
			// rather than the shared task directly.
			return this.taskProxyProvider.CreateProxy();
		}

		public DateTime UtcRequestTime
		{
			get { return this.requestTime; }
		}

		public Guid RequestId
		{
			get { return this.requestId; }
		}

		/// <summary>Gets the "from" parameter of the request.</summary>
		/// <value>The "from" parameter of the request.</value>
		public TX RequestedStart
		{
			get { return this.requestedStart; }
		}

		/// <summary>Gets the "to" parameter of the request.</summary>
		/// <value>The "to" parameter of the request.</value>
		public TX RequestedEnd
		{
			get { return this.requestedEnd; }
		}

		/// <summary>Gets the first point that the cache didn&apos;t have. It&apos;s likely not the first point in the
		///          <see cref="RequestedStart"/>–<see cref="RequestedEnd"/> range data still missing may be spread across
		///          several disjoint subintervals.</summary>
		/// <value>The =lowest X coordinate of the missing data range.</value>
		public TX MissingStart
		{
			get { return this.missingStart; }
		}

		/// <summary>Gets the last point that the cache didn&apos;t have. It&apos;s likely not the last point in the
		/// <see cref="RequestedStart"/>–<see cref="RequestedEnd"/> range data still missing may be spread across
		///          several disjoint subintervals.</summary>
		/// <value>The highest X coordinate of the missing data range.</value>
		public TX MissingEnd
		{
			get { return this.missingEnd; }
		}

		/// <summary>
		/// Aligned bounds are stored as given; nothing here checks them against the requested
		/// range.
		/// </summary>
		public TX AlignedRequestedStart
		{
			get { return this.alignedRequestedStart; }
		}

		public TX AlignedRequestedEnd
		{
			get { return this.alignedRequestedEnd; }
		}

		/// <summary>
		/// TrySetResult keeps the first result, so a second call is ignored instead of throwing.
		/// </summary>
		public void SetResult(TDataPoint[] result, DataResultType resultType)
		{
			DataResult<TX, TDataPoint> dataResult = new DataResult<TX, TDataPoint>(resultType, result);
			this.taskCompletionSource.TrySetResult(dataResult);
		}
	}
	#pragma warning restore 1591
}
