namespace Jalvivex.Common.Data.Generic.Points
{
	using System;

	#pragma warning disable 1591
	/// <summary>The arguments contining information about a data point event.</summary>
	/// <typeparam name="TX">The type of the point coordinate along <coderef name="data point type" filename="/Jalvivex.CommonData/Generic/Points/DataPoint.cs" region="TXDef">the X-axis</coderef>.</typeparam>
	/// <typeparam name="TDataPoint">The data point type.</typeparam>
	public class DataPointArgs<TX, TDataPoint> : EventArgs
			where TX : IComparable
			where TDataPoint : IDataPoint<TX>
	{
		private readonly IPointUpdateData<TX, TDataPoint> pointUpdate;

		public DataPointArgs(IPointUpdateData<TX, TDataPoint> pointUpdate)
		{
			this.pointUpdate = pointUpdate;
		}

		/// <summary>Gets the data point.</summary>
		/// <value>The data point.</value>
		public IPointUpdateData<TX, TDataPoint> PointUpdate
		{
			get { return this.pointUpdate; }
		}
	}
	#pragma warning restore 1591
}
