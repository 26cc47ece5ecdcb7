/*
 * Keeps the points of one series in memory as sorted, merged intervals and answers range requests
 * from them, with every access to the shared interval collection made under one lock. Readers call
 * GetPointsFromCache, which either returns points or reports the range still to fetch. Fetched
 * batches come back through AddPoints, or through AddPointsIntoCacheAndRequest, which adds and
 * re-reads in one locked step. Live updates go through UpdatePointInCache, which only edits or
 * extends the newest interval. Derived classes decide how a lone first point becomes an interval
 * and how two points at the same X combine.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.Common.Data.Generic.Cache;

public abstract class AbstractMemoryDataCache<TX, TDataPoint> :
    IDataCache<TX, TDataPoint>
    where TX : IComparable
    where TDataPoint : IDataPoint<TX>
{
    /// <summary>
    /// Guards every read and write of intervalCollection, which does no locking of its own.
    /// </summary>
    private readonly object dataCacheSync = new();
    /// <summary>
    /// Merge mode: a batch that overlaps or touches stored intervals is fused with them, and at
    /// equal X the incoming point replaces the stored one.
    /// </summary>
    private readonly DataIntervalCollection<TX, TDataPoint> intervalCollection 
        = new(DataIntervalUnionMode.Merge);
    private readonly Logger logger = LogManager.GetCurrentClassLogger();

    protected  AbstractMemoryDataCache()
    {
    }

    /// <summary>
    /// Builds the interval for the first point when the cache is empty; returning null makes
    /// UpdatePointInCache report Ignore and leaves the cache empty.
    /// </summary>
    protected abstract StoredDataInterval<TX, TDataPoint> CreateOnePointInterval(
        TDataPoint point,
        DateTime updateTime,
        PrintDataPart dataPart);

    /// <summary>
    /// Combines the stored point with an incoming one at the same X; the result replaces the stored
    /// last point and is handed back to the caller.
    /// </summary>
    protected abstract TDataPoint UpdatePointData(
        TDataPoint point,
        TDataPoint newPoint,
        PrintDataPart dataPart);

    #region IDataCache<TX,TDataPoint> Members

    #region IDataCache<TX,TDataPoint> Members

    /// <summary>Inner cache synchronization is performed in this method.</summary>
    /// <exception cref="InvalidOperationException">
    /// Exception can be thrown if a logical error occured.
    /// </exception>
    public TDataPoint[] GetPointsFromCache(
        TX lookupFrom,
        TX lookupTo,
        TX desiredFrom,
        TX desiredTo,
        out DataIntervalBoundaries<TX> missingInterval)
    {
        TDataPoint[] result;

        lock (dataCacheSync)
        {
            // Non-null only when one stored interval covers the whole lookup range; the desired
            // range is then clamped to that interval.
            result = intervalCollection.TryGetPointsBetween(lookupFrom, lookupTo, desiredFrom, desiredTo);

            if (result is null)
            {
                // After a miss the collection must report a gap, so a null here means the two
                // calls disagree and is raised as a logic error rather than returned.
                var boundaries = intervalCollection.GetMissingInterval(lookupFrom, lookupTo);
                if (boundaries.HasValue is false)
                {
                    throw new InvalidOperationException(
                        "Interval collection first said that it can't satisfy our request for [" + lookupFrom + ", " +
                        lookupTo + "], and now it says that it has all data.");
                }

                missingInterval = boundaries.Value;
            }
            else
            {
                // On a hit missingInterval holds only default values and means something only when
                // the result is null.
                missingInterval = default;
            }
        }

        return result;
    }

    /// <summary>
    /// Inner cache synchronization is performed here.
    /// </summary>
    public PointChangeAction UpdatePointInCache(
        ref TDataPoint point,
        DateTime updateTime,
        PrintDataPart dataPart)
    {
        PointChangeAction pointChangeAction;

        lock (dataCacheSync)
        {
            if (intervalCollection.Count is 0)
            {
                // We have no data, this is only point which we received.
                var interval = CreateOnePointInterval(point, updateTime, dataPart);
                if (interval is not null)
                {
                    intervalCollection.Add(interval);
                    pointChangeAction = PointChangeAction.Added;
                }
                else
                {
                    pointChangeAction = PointChangeAction.Ignore;
                }
            }
            else
            {
                // Only the newest interval is touched. Example: if its last point has X=10, an
                // update at X=10 is Updated, X=12 is Added, and X=8 is Ignored with a warning.
                var lastInterval = intervalCollection[intervalCollection.Count - 1];
                var savedPoint = lastInterval.LastPoint;

                if (savedPoint.X.Equals(point.X))
                {
                    pointChangeAction = PointChangeAction.Updated;
                    // point is a ref parameter, so the caller receives the combined point that is
                    // now stored.
                    point = UpdatePointData(savedPoint, point, dataPart);
                    lastInterval.LastPoint = point;
                }
                else
                {
                    if (savedPoint.X.CompareTo(point.X) < 0)
                    {
                        pointChangeAction = PointChangeAction.Added;
                        lastInterval.AddDataPoint(point);
                    }
                    else
                    {
                        pointChangeAction = PointChangeAction.Ignore;
                        logger.Warn(
                            "Can't add the point [x={0}] that is inside the saved interval [last point x = {1}] and ignore it.",
                            point.X,
                            savedPoint.X);
                    }
                }
            }
        }

        return pointChangeAction;
    }

    /// <summary>
    /// The caller must hold dataCacheSync; both public add paths take it first.
    /// </summary>
    private void AddPointsImpl(StoredDataInterval<TX, TDataPoint> points)
    {
        intervalCollection.Add(points);
    }

    public void AddPoints(StoredDataInterval<TX, TDataPoint> receivedPoints)
    {
        lock (dataCacheSync)
        {
            AddPointsImpl(receivedPoints);
        }
    }

    /// <summary>Cache synchronization is performed inside this method.</summary>
    /// <exception cref="InvalidOperationException">
    /// Exception can be thrown 
    /// </exception>
    public TDataPoint[] AddPointsIntoCacheAndRequest(
        StoredDataInterval<TX, TDataPoint> receivedPoints,
        TX lookupFrom,
        TX lookupTo,
        TX desiredFrom,
        TX desiredTo)
    {
        TDataPoint[] result;

        lock (dataCacheSync)
        {
            // Adding and re-reading under one lock stops another thread from changing the
            // collection between the two steps.
            AddPointsImpl(receivedPoints);

            // The received batch must cover the lookup range; if it does not, the exception lists
            // every stored interval with its count and bounds.
            result = intervalCollection.TryGetPointsBetween(lookupFrom, lookupTo, desiredFrom, desiredTo);

            if (result is null)
            {
                var intervalDescription = "";
                for (var i = 0; i < intervalCollection.Count; i++)
                {
                    if (i != 0)
                    {
                        intervalDescription += ", ";
                    }

                    intervalDescription += "[Count = " + intervalCollection[i].Points.Count +
                                           ", Bounds = " + intervalCollection[i].GetBoundaries() +
                                           "]";
                }

                throw new InvalidOperationException(
                    "Returned points were null, receivedPoints = [Count = " + receivedPoints.Points.Count +
                    ", Bounds = " + receivedPoints.GetBoundaries() +
                    "], interval collection = " + intervalDescription + ", request = [" +
                    "lookupFrom = " + lookupFrom + ", lookupTo = " + lookupTo +
                    ", desiredFrom = " + desiredFrom + ", desiredTo = " + desiredTo + "]");
            }
        }

        return result;
    }

    /// <returns>
    /// True is something was really cleared or false is not.
    /// </returns>
    public bool Clear()
    {
        lock (dataCacheSync)
        {
            if (intervalCollection.Count is 0)
            {
                return false;
            }

            intervalCollection.Clear();
        }

        return true;
    }

    #endregion

    #endregion
}
