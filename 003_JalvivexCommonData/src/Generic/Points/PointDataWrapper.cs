/*
 * Adapts an update record typed for a specific point type into one typed for the general point
 * interface, so that handlers accepting any point can receive it; both properties read straight
 * through to the wrapped record.
 */
namespace Jalvivex.Common.Data.Generic.Points
{
	using Jalvivex.Common.Data.Generic.Cache;

	#pragma warning disable 1591
	public struct PointDataWrapper<TX, TDataPoint> : IPointUpdateData<TX, IDataPoint<TX>> where TX : System.IComparable where TDataPoint : IDataPoint<TX>
	{
		private readonly IPointUpdateData<TX, TDataPoint> pointData;

		public PointDataWrapper(IPointUpdateData<TX, TDataPoint> pointData)
		{
			this.pointData = pointData;
		}

		public IDataPoint<TX> DataPoint
		{
			get { return this.pointData.DataPoint; }
		}

		public PointChangeAction Action
		{
			get { return this.pointData.Action; }
		}
	}
	#pragma warning restore 1591
}
