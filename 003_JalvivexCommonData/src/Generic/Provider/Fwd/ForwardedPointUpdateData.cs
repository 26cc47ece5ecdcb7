/*
 * Immutable update record built by a forwarding provider: it pairs a point already converted to
 * this provider's type with the change action taken unchanged from the parent provider's update.
 */
namespace Jalvivex.Common.Data.Generic.Provider.Fwd
{
	using System;
	using Jalvivex.Common.Data.Generic.Cache;
	using Jalvivex.Common.Data.Generic.Points;

	#pragma warning disable 1591
	public class ForwardedPointUpdateData<TX, TDataPoint> : IPointUpdateData<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
	{
		private readonly TDataPoint dataPoint;
		private readonly PointChangeAction action;

		public ForwardedPointUpdateData(TDataPoint dataPoint, PointChangeAction action)
		{
			this.dataPoint = dataPoint;
			this.action = action;
		}

		public TDataPoint DataPoint
		{
			get { return this.dataPoint; }
		}

		public PointChangeAction Action
		{
			get { return this.action; }
		}
	}
	#pragma warning restore 1591
}
