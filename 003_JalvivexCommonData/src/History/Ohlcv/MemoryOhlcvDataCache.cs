/*
 * In-memory cache for OHLCV bars: it turns a print into a one-bar interval and merges later prints
 * into the bar. Its margins reuse the provider's Epsilon and MaxBarRelevanceTime, so its intervals
 * match those the provider builds.
 */
using System;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Uplink;
using NLog;
using Jalvivex.Common.Utils;
using System.Collections.Generic;

namespace Jalvivex.Common.Data.History.Ohlcv
{
	public class MemoryOhlcvDataCache : AbstractMemoryDataCache<DateTime, OhlcvDataPoint>
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();

		private readonly TimeSpan aggregationInterval;

		public MemoryOhlcvDataCache(TimeSpan aggregationInterval)
		{
			this.aggregationInterval = aggregationInterval;
		}

		private TimeSpan Epsilon { get { return DetachedOhlcvDataProvider<OhlcvProviderSettings>.Epsilon; } }
		private TimeSpan MaxBarRelevanceTime { get { return DetachedOhlcvDataProvider<OhlcvProviderSettings>.MaxBarRelevanceTime; } }

		/// <summary>
		/// A print without price yields null; without volume, its volume is zeroed. For a 1-minute
		/// bar at 10:00 updated at 10:00:20, coverage is 9:59:50 to 10:00:50.
		/// </summary>
		protected override StoredDataInterval<DateTime, OhlcvDataPoint> CreateOnePointInterval(OhlcvDataPoint point, DateTime updateTime, PrintDataPart dataPart)
		{
			if (!dataPart.HasFlag(PrintDataPart.Price))
			{
				return null;
			}
			if (!dataPart.HasFlag(PrintDataPart.Volume))
			{
				point = new OhlcvDataPoint(point.X, point.Open, point.High, point.Low, point.Close, 0);
			}
			return new
				StoredDataInterval<DateTime, OhlcvDataPoint>(point.X - Epsilon, (point.X + aggregationInterval).Min(updateTime + MaxBarRelevanceTime) - Epsilon, new List<OhlcvDataPoint>() { point });
		}

		/// <summary>
		/// X and Open are kept. A price print widens High and Low and replaces Close; a volume
		/// print adds to Volume.
		/// </summary>
		protected override OhlcvDataPoint UpdatePointData(OhlcvDataPoint point, OhlcvDataPoint newPoint, PrintDataPart dataPart)
		{
			if (logger.IsTraceEnabled && point.High < newPoint.High && point.Low > newPoint.Low) {
				logger.Trace("Strange behavoir: both high and low are to be updated simultaneously. old point [{0}], new [{1}]", point, newPoint);
			}
			return new OhlcvDataPoint(
				point.X,
				point.Open,
				dataPart.HasFlag(PrintDataPart.Price) ? point.High.Max(newPoint.High) : point.High,
				dataPart.HasFlag(PrintDataPart.Price) ? point.Low.Min(newPoint.Low) : point.Low,
				dataPart.HasFlag(PrintDataPart.Price) ? newPoint.Close : point.Close,
				dataPart.HasFlag(PrintDataPart.Volume) ? point.Volume + newPoint.Volume : point.Volume);
		}
	}
}
