/*
 * Keeps cached intervals in a list sorted by RelevantFrom and fuses any that overlap or touch.
 * Every insertion path of the base Collection, including Add and the indexer setter, ends in
 * AddInterval, which ignores the requested index and chooses the position itself. Lookups succeed
 * only when a single stored interval covers the whole requested range. On a miss,
 * GetMissingInterval tells the caller which range to fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Data.Generic.Cache;

public class DataIntervalCollection<TX, TDataPoint> :
    Collection<StoredDataInterval<TX, TDataPoint>>
    where TX : IComparable
    where TDataPoint : IDataPoint<TX>
{
    /// <summary>
    /// This is the same list the base Collection wraps; AddInterval writes to it directly so that
    /// its inserts do not loop back through InsertItem.
    /// </summary>
    private readonly List<StoredDataInterval<TX, TDataPoint>> items;
    private readonly DataIntervalUnionMode unionMode;

    public DataIntervalCollection(DataIntervalUnionMode unionMode = DataIntervalUnionMode.Merge)
        : this(new List<StoredDataInterval<TX, TDataPoint>>(), unionMode)
    {
    }

    private DataIntervalCollection(
        List<StoredDataInterval<TX, TDataPoint>> items,
        DataIntervalUnionMode unionMode)
        : base(items)
    {
        this.items = items;
        this.unionMode = unionMode;
    }

    /// <summary>
    /// A replacement is a remove plus a re-add, so the new interval goes to its sorted position and
    /// may merge with neighbours instead of staying at index.
    /// </summary>
    protected override void SetItem(int index, StoredDataInterval<TX, TDataPoint> item)
    {
        RemoveItem(index);
        InsertItem(index, item);
    }

    /// <summary>
    /// The index is ignored, and AddInterval decides the position.
    /// </summary>
    protected override void InsertItem(int index, StoredDataInterval<TX, TDataPoint> item)
    {
        AddInterval(item);
    }

    private void AddInterval(StoredDataInterval<TX, TDataPoint> interval)
    {
        if (items.Count is 0)
        {
            items.Add(interval);
            return;
        }

        // Find the place for that interval.
        var i = 0;
        StoredDataInterval<TX, TDataPoint> intersectingInterval = null;
        // Scans from the left while stored intervals start no later than the new one ends; no
        // interval past that point can intersect it.
        while (i < items.Count &&
               items[i].RelevantFrom.CompareTo(interval.RelevantTo) <= 0)
        {
            var item = items[i];

            if (item.Intersects(interval) is not IntervalIntersectionType.Unknown)
            {
                intersectingInterval = item;
                break;
            }

            i++;
        }

        if (intersectingInterval is null)
        {
            // No intervals intersect with the interval, place it at i and return.
            items.Insert(i, interval);
            return;
        }

        // The new interval's points win at equal X, because Union prioritizes its argument by
        // default.
        intersectingInterval.Union(interval, unionMode);

        // This can occur if our interval ends inside the second, need to union third, fourth and so on
        // if they intersect with the second.
        while (i < (items.Count - 1) && items[i + 1].Intersects(intersectingInterval) is not IntervalIntersectionType.Unknown)
        {
            var next = items[i + 1];
            items.RemoveAt(i + 1);
            
            // prioritizeAnother is false here, so already merged points beat the absorbed
            // neighbour's at equal X. Example: stored [0,10] and [15,20] with new [5,16] gives
            // [0,16], which then meets [15,20] and absorbs it into [0,20].
            intersectingInterval.Union(next, unionMode, false);
        }
    }


    /// <summary>
    /// If there is no interval that intersects with the specified interval, null is returned. Otherwise the first
    /// interval that intersects with the specified coordinate is returned.
    /// </summary>
    private StoredDataInterval<TX, TDataPoint> GetIntersectingInterval(
        TX from,
        TX to)
    {
        if (items.Count is 0)
        {
            return null;
        }

        // Walks from the right while intervals end at or after to, and returns the first that
        // fully contains [from, to]; mere overlap gives null. Example: with [0,10] and [20,30],
        // [5,25] gives null and [22,25] gives [20,30].
        var i = items.Count - 1;

        while (i >= 0 && items[i].RelevantTo.CompareTo(to) >= 0)
        {
            var item = items[i];
            if (item.Includes(from, to))
            {
                return item;
            }

            i--;
        }

        return null;
    }

    public bool Includes(TX coord)
    {
        return Includes(coord, coord);
    }

    public bool Includes(TX from, TX to)
    {
        var intersectingInterval = GetIntersectingInterval(from, to);
        return intersectingInterval is not null;
    }

    public TDataPoint[] TryGetPointsBetween(
        TX from,
        TX to,
        bool includeOneBefore = false)
    {
        return TryGetPointsBetween(from, to, from, to, includeOneBefore);
    }

    public TDataPoint[] TryGetPointsBetween(
        TX lookupFrom,
        TX lookupTo,
        TX desiredFrom,
        TX desiredTo,
        bool includeOneBefore = false)
    {
        // Null unless one interval covers the whole lookup range.
        var intersectingInterval = GetIntersectingInterval(lookupFrom, lookupTo);
        if (intersectingInterval is null)
        {
            return null;
        }

        // Example: interval [0,100] with desired [-5,50] reads [0,50]. A desired range wholly
        // outside the interval clamps to from > to, and GetPointsBetween throws.
        return intersectingInterval.GetPointsBetween(
            Util.Max(desiredFrom, intersectingInterval.RelevantFrom),
            Util.Min(desiredTo, intersectingInterval.RelevantTo),
            includeOneBefore);
    }

    public bool GetPointAtOrToTheLeft(TX coord, out TDataPoint point)
    {
        // Both neighbour lookups return false with a default point when no single interval
        // contains coord.
        var intersectingInterval = GetIntersectingInterval(coord, coord);
        if (intersectingInterval is null)
        {
            point = default;
            return false;
        }

        return intersectingInterval.GetPointAtOrToTheLeft(coord, out point);
    }

    public bool GetPointToTheRight(TX coord, out TDataPoint point)
    {
        var intersectingInterval = GetIntersectingInterval(coord, coord);
        if (intersectingInterval is null)
        {
            point = default;
            return false;
        }

        return intersectingInterval.GetPointToTheRight(coord, out point);
    }

    /// <summary>Returns null if we have all data for that interval.</summary>
    public DataIntervalBoundaries<TX>? GetMissingInterval(
        TX from,
        TX to)
    {
        // With nothing cached, the whole request is missing both as relevant range and as data
        // range.
        if (items.Count is 0)
        {
            return new DataIntervalBoundaries<TX>(
                relevantFrom: from,
                relevantTo: to,
                dataFrom: from,
                dataTo: to);
        }

        // Starts from the full request and narrows it by cached intervals that cover its left or
        // right end.
        var relevantFrom = from;
        var relevantTo = to;

        var dataFrom = from;
        var dataTo = to;

        var iterationIsOver = false;
        for (var i = 0; i < items.Count; i++)
        {
            var interval = items[i];
            var intersection = interval.Intersects(from, to);
            switch (intersection)
            {
                // Items are sorted, so an interval starting after the request ends means no later
                // one can meet it.
                case IntervalIntersectionType.Unknown:
                    if (interval.RelevantFrom.CompareTo(to) > 0)
                    {
                        iterationIsOver = true;
                    }
                    break;

                case IntervalIntersectionType.IncludedInOurs:
                    // All data is included, nothing to do here.
                    return null;

                // A cached interval covers the left end: the gap starts where that interval ends,
                // and dataFrom becomes its last point's X if it has points.
                case IntervalIntersectionType.LeftInOurs:
                {
                    relevantFrom = interval.RelevantTo;
                    const int minimumAllowedId = 0;
                    dataFrom = interval.Points.Count > minimumAllowedId
                        ? interval.Points[interval.Points.Count - 1].X
                        : dataFrom;
                    break;
                }
                // A cached interval covers the right end: the gap ends where that interval starts,
                // dataTo becomes its first point's X, and the scan stops.
                case IntervalIntersectionType.RightInOurs:
                {
                    relevantTo = interval.RelevantFrom;
                    const int minimumAllowedId = 0;
                    dataTo = interval.Points.Count > minimumAllowedId
                        ? interval.Points[0].X
                        : dataTo;
                    iterationIsOver = true;
                    break;
                }

                // An interval lying inside the request neither narrows the gap nor stops the scan.
                // Example: cached [0,10], [12,14] and [20,30] with request [5,25] give relevant
                // [10,20].
                case IntervalIntersectionType.IncludesOurs:
                    break;

                default:
                    throw new InvalidOperationException("Unknown interval intersection type: " + intersection);
            }

            if (iterationIsOver)
            {
                break;
            }
        }

        return new DataIntervalBoundaries<TX>(
            relevantFrom: relevantFrom,
            relevantTo: relevantTo,
            dataFrom: dataFrom,
            dataTo: dataTo);
    }
}
