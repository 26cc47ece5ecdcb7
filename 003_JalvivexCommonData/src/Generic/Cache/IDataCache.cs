/*
 * Contract of a point cache: read a range or learn what is missing, apply single-point updates,
 * and add fetched batches, optionally re-reading in the same step.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Uplink;

namespace Jalvivex.Common.Data.Generic.Cache;

public interface IDataCache<TX, TDataPoint>
    where TX : IComparable
    where TDataPoint : IDataPoint<TX>
{
    TDataPoint[] GetPointsFromCache(
        TX lookupFrom,
        TX lookupTo,
        TX desiredFrom,
        TX desiredTo,
        out DataIntervalBoundaries<TX> missingInterval);

    /// <summary>
    /// point is passed by ref so that an implementation can hand back the point it actually stored.
    /// </summary>
    PointChangeAction UpdatePointInCache(
        ref TDataPoint point,
        DateTime updateTime,
        PrintDataPart dataPart);

    void AddPoints(StoredDataInterval<TX, TDataPoint> receivedPoints);

    TDataPoint[] AddPointsIntoCacheAndRequest(
        StoredDataInterval<TX, TDataPoint> receivedPoints,
        TX lookupFrom,
        TX lookupTo,
        TX desiredFrom,
        TX desiredTo);
}
