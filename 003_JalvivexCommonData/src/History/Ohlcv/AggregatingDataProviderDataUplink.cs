/*
 * Wraps a history data uplink so that the OHLCV bars of each satisfied request are merged into
 * larger bars of a chosen ChartIntervals before they are handed on. Aggregation is deferred: the
 * result getter passed to the base is wrapped, so points are combined only when a consumer asks
 * for them. Bars are grouped in a single pass over the array, and a new bar starts whenever a
 * point reaches the current bar's end, so the input is expected in time order.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Threading.Timeouts;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.History.Ohlcv
{
  public class AggregatingDataProviderDataUplink<TDataProvider, TSettings> : DataProviderHistoryDataUplink<DateTime, OhlcvDataPoint, TDataProvider, TSettings>
    where TDataProvider : IDataProvider<DateTime, OhlcvDataPoint>
    where TSettings : IDataProviderSettings
  {
    private readonly ChartIntervals aggregationInterval;
    private readonly TimeSpan? aggregationSpan;

    public AggregatingDataProviderDataUplink(TSettings dataProviderSettings, IHistoryDataManager historyDataManager,
      ITimeoutProvider timeoutProvider, ChartIntervals aggregationInterval) 
      : base(dataProviderSettings, historyDataManager, timeoutProvider)
    {
      this.aggregationInterval = aggregationInterval;
      // A null span, as handled in AggregatePoints, means month-sized bars stepped by calendar
      // month.
      aggregationSpan = OhlcvDataUtils.GetAggregationInterval(aggregationInterval);
    }

    public AggregatingDataProviderDataUplink(TDataProvider dataProvider, ITimeoutProvider timeoutProvider, ChartIntervals aggregationInterval)
      : base(dataProvider, timeoutProvider)
    {
      this.aggregationInterval = aggregationInterval;
      aggregationSpan = OhlcvDataUtils.GetAggregationInterval(aggregationInterval);
    }

    protected ChartIntervals AggregationInterval => aggregationInterval;

    protected override void OnRequestSatisfied(Guid id, DataResultType resultType, Func<OhlcvDataPoint[]> getPoints)
    {
      // A null getter stays null, so the base sees no data rather than an empty result.
      base.OnRequestSatisfied(id, resultType, getPoints != null ? () => AggregatePoints(getPoints) : (Func<OhlcvDataPoint[]>)null);
    }

    protected virtual OhlcvDataPoint[] AggregatePoints(Func<OhlcvDataPoint[]> getPoints)
    {
      var points = getPoints();
      if (points == null)
        return null;
      var aggregatedPoints = new List<OhlcvDataPoint>(points.Length / 2 + 1);
      var currentPoint = new OhlcvDataPoint();
      DateTime nextIntervalPoint = default(DateTime);
      foreach (var point in points)
      {
        // Zero bars are skipped, so they never open a bar or widen its range.
        if (OhlcvDataUtils.IsZeroBar(point))
          continue;

        // A currentPoint.X of default(DateTime) means no bar is open yet.
        if (currentPoint.X == default(DateTime) || point.X >= nextIntervalPoint)
        {
          if (currentPoint.X != default(DateTime))
            aggregatedPoints.Add(currentPoint);

          var alignedX = OhlcvDataUtils.AlignPrintTime(point.X, aggregationInterval);
          currentPoint = new OhlcvDataPoint(alignedX, point.Open, point.High, point.Low, point.Close, point.Volume);
          // If the aligned time is 10:05 and the span is five minutes, points from 10:10 onward
          // open the next bar.
          nextIntervalPoint = !aggregationSpan.HasValue ? currentPoint.X.AddMonths(1) : currentPoint.X + aggregationSpan.Value;
        }
        else
        {
          // Merging keeps the first open, the highest high, the lowest low, the latest close and
          // the summed volume.
          var newPoint = new OhlcvDataPoint(currentPoint.X, currentPoint.Open, Math.Max(currentPoint.High, point.High),
                       Math.Min(currentPoint.Low, point.Low), point.Close, currentPoint.Volume + point.Volume);
          currentPoint = newPoint;
        }
      }

      // The last open bar is flushed here, because inside the loop a bar is only flushed when a
      // later point arrives.
      if (currentPoint.X != default(DateTime))
        aggregatedPoints.Add(currentPoint);

      return aggregatedPoints.ToArray();
    }
  }
}
