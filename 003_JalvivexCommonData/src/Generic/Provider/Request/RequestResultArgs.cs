namespace Jalvivex.Common.Data.Generic.Provider.Request
{
	using System;
	using Jalvivex.Common.Data.Generic.Points;

	#pragma warning disable 1591
	/// <summary>The arguments passed on request results processing.</summary>
	/// <typeparam name="TX">The type of the point coordinate along <coderef name="data point type" filename="/Jalvivex.CommonData/Generic/Points/DataPoint.cs" region="TXDef">the X-axis</coderef>.</typeparam>
	/// <typeparam name="TDataPoint">The data point type.</typeparam>
	public class RequestResultArgs<TX, TDataPoint> : EventArgs
			where TX : IComparable
			where TDataPoint : IDataPoint<TX>
	{
		private readonly Guid id;
		private readonly DataResultType resultType;
		private readonly Func<TDataPoint[]> getData;

		/// <summary>
		/// Data is fetched lazily through the delegate, so building the args costs nothing until
		/// GetData is called.
		/// </summary>
		public RequestResultArgs(Guid id, DataResultType resultType, Func<TDataPoint[]> getData)
		{
			this.id = id;
			this.resultType = resultType;
			this.getData = getData;
		}

		/// <summary>Gets the request ID.</summary>
		/// <value>The request ID.</value>
		public Guid Id
		{
			get { return this.id; }
		}

		/// <summary>Gets the request result type which describe how the requested data had been acquired.</summary>
		/// <value>The result type.</value>
		public DataResultType ResultType
		{
			get { return this.resultType; }
		}

		/// <summary>Gets the retrieved data.</summary>
		/// <returns>The retrieved data if available. Otherwise—<see langword="null"/>.</returns>
		/// <seealso cref="ResultType"/>
		public TDataPoint[] GetData()
		{
			// A null delegate yields null, which stands for no data being available for this
			// result type.
			return this.getData?.Invoke();
		}
	}
	#pragma warning restore 1591
}
