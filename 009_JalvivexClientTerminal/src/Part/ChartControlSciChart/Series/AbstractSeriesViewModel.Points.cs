namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
	using System.Collections.Generic;
	using System.Linq;
	using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
	using Jalvivex.Common.Data.Generic.Points;

	/// <summary>
	/// Filling the series from a snapshot and appending live points. Before points go in, the
	/// coordinate manager is asked through BeforePointAdded / BeforePointsAdded which coordinates
	/// of the other series this one lacks; they are filled with empty points.
	/// </summary>
	public abstract partial class AbstractSeriesViewModel<TX, TDataPoint, TSeriesSettings, TDataProviderSettings, TSnapshotBounds>
	{
		/// <summary>
		/// Replaces all points with the snapshot and returns its last point, or the default when it
		/// is empty.
		/// </summary>
		protected virtual TDataPoint FillInDataSnapshot(IEnumerable<TDataPoint> initialData)
		{
			List<TDataPoint> points = initialData.ToList();
			TDataPoint last = points.Count == 0 ? default(TDataPoint) : points[points.Count - 1];
			uiResolver.OnBeforeClearDataSeries();
			lock (pointSync)
			{
				dataSeries.Clear();
				OnPointsReset();

				var args = new BeforePointsAddedEventArgs<TX>(points.Cast<IDataPoint<TX>>().ToList(), 0);
				RaiseBeforePointsAdded(args);
				if (args.InsertGap != null)
				{
					points = points.Concat(args.InsertGap.Select(CreateEmptyPoint)).OrderBy(point => point.X).ToList();
				}

				AddPointsImpl(points);
			}

			return last;
		}

		/// <summary>
		/// Appends a live point after the coordinates of the other series that come before it.
		/// </summary>
		protected virtual void AddPoint(TDataPoint dataPoint)
		{
			lock (pointSync)
			{
				var args = new BeforePointAddedEventArgs<TX>(dataPoint, PointCount);
				RaiseBeforePointAdded(args);
				if (args.InsertGap != null)
				{
					foreach (TX x in args.InsertGap)
					{
						AddPointImpl(CreateEmptyPoint(x), false);
					}
				}

				AddPointImpl(dataPoint);
			}
		}
	}
}
