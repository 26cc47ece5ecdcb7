/*
 * Holds one stretch of cached points along with the relevant range it describes, which can be
 * wider than the points or even hold none. The code assumes points are sorted by X; the
 * constructor checks only the range and the first and last points. Intersects classifies how
 * another range sits against this one. Union uses that to widen the range, then rebuilds the point
 * list by merging both lists or by letting one side's points replace the other's inside its range.
 * Reads go through GetPointsBetween and the two neighbour lookups, which all require the
 * coordinates to lie inside the relevant range.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.Common.Data.Generic.Cache;

public class StoredDataInterval<TX, TDataPoint>  
    where TX : IComparable
    where TDataPoint : IDataPoint<TX>
{
    /// <summary>
    /// Points returns this list itself, and Union swaps in a new list, so a reference taken before
    /// a union no longer reflects the interval.
    /// </summary>
    private List<TDataPoint> points;
    /// <summary>
    /// relevantFrom &lt;= relevantTo is checked at construction, and Union only ever widens the
    /// range.
    /// </summary>
    private TX relevantFrom;
    private TX relevantTo;
    private readonly Logger logger = LogManager.GetCurrentClassLogger();

    #region Public methods

    public StoredDataInterval(
        TX relevantFrom,
        TX relevantTo,
        IList<TDataPoint> data)
    {
        if (relevantFrom.CompareTo(relevantTo) > 0)
        {
            throw new InvalidOperationException("From coordinate " + relevantFrom + " is greater than to coordinate " + relevantTo);
        }

        // Only the first and last points are checked against the range; points in between are not.
        if (data.Count > 0 && (relevantFrom.CompareTo(data[0].X) > 0 || relevantTo.CompareTo(data[data.Count - 1].X) < 0))
        {
            throw new InvalidOperationException(
                "Relevance period [" + relevantFrom + ", " + relevantTo + "] is smaller than the data period [" +
                data[0].X + ", " + data[data.Count - 1].X + ", Count = " +
                data.Count + "]");
        }

        this.relevantFrom = relevantFrom;
        this.relevantTo = relevantTo;

        // The input is copied, so later changes to the caller's list do not affect this interval.
        points = new List<TDataPoint>(data);
    }

    /// <summary>
    /// Check if the coordinate is included in the interval of separate sequence points.
    /// </summary>
    public bool Includes(TX coord)
    {
        return Includes(coord, coord);
    }

    /// <summary>
    /// Check if this interval includes interval {from, to}.
    /// </summary>
    public bool Includes(TX from, TX to)
    {
        if (from.CompareTo(to) > 0)
        {
            throw new InvalidOperationException("From coordinate " + from + " is greater than to coordinate " + to);
        }

        // Bounds are inclusive: [10,20] includes [10,20] and 20, but not [15,21].
        return from.CompareTo(relevantFrom) >= 0 && to.CompareTo(relevantTo) <= 0;
    }

    public IntervalIntersectionType Intersects(TX from, TX to)
    {
        if (from.CompareTo(to) > 0)
        {
            throw new InvalidOperationException("From coordinate " + from + " is greater than to coordinate " + to);
        }

        // These comparisons classify the other range [from, to] against ours; ranges that only
        // touch at an end count as intersecting.
        var comparison1 = relevantFrom.CompareTo(from);
        var comparison2 = relevantTo.CompareTo(to);
        var comparison3 = from.CompareTo(relevantTo);
        var comparison4 = relevantFrom.CompareTo(to);

        // The other range starts inside ours and runs past our end. Example: against ours [10,20],
        // both [15,30] and [20,30] land here, while [21,30] falls through to Unknown.
        if (comparison1 < 0 && comparison2 < 0 && comparison3 <= 0)
        {
            return IntervalIntersectionType.LeftInOurs;
        }

        // The other range ends inside ours and starts at or before our start. This is checked
        // before IncludedInOurs, so against ours [10,20] both [5,15] and [10,15] land here.
        if (comparison1 >= 0 && comparison2 > 0 && comparison4 <= 0)
        {
            return IntervalIntersectionType.RightInOurs;
        }

        // The other range lies within ours, for example [12,18], [12,20] or [10,20] inside
        // [10,20].
        if (comparison1 <= 0 && comparison2 >= 0)
        {
            return IntervalIntersectionType.IncludedInOurs;
        }

        // The other range strictly contains ours and shares at most one end, for example [5,25] or
        // [5,20] around [10,20].
        if (comparison1 >= 0 && comparison2 < 0 || comparison1 > 0 && comparison2 <= 0)
        {
            return IntervalIntersectionType.IncludesOurs;
        }

        // The ranges do not meet at all.
        return IntervalIntersectionType.Unknown;
    }

    public IntervalIntersectionType Intersects(
        StoredDataInterval<TX, TDataPoint> second)
    {
        if (second is null)
        {
            throw new ArgumentNullException(nameof(second));
        }

        // Only the relevant ranges are compared, never the points.
        return Intersects(second.relevantFrom, second.relevantTo);
    }

    /// <summary>
    /// Appends a point after the last one; the relevant range is left as it is.
    /// </summary>
    public void AddDataPoint(TDataPoint point)
    {
        points.Add(point);
    }

    /// <summary>
    /// DO NOT CHANGE POINTS IN THIS COLLECTION!
    /// </summary>
    public List<TDataPoint> Points => points;

    /// <summary>
    /// Reading from an empty interval gives default, while writing requires at least one point.
    /// </summary>
    public TDataPoint LastPoint
    {
        get
        {
            if (points.Count is 0)
            {
                return default;
            }

            return points[points.Count - 1];
        }
        set
        {
            if (points.Count is 0)
            {
                throw new InvalidOperationException("Can't set the last point of an empty interval.");
            }
            
            points[points.Count - 1] = value;
        }
    }

    public TX RelevantFrom => relevantFrom;

    public TX RelevantTo => relevantTo;

    public DataIntervalBoundaries<TX> GetBoundaries()
    {
        // An empty interval reports default(TX) for both data bounds but keeps its relevant range.
        if (points.Count is 0)
        {
            return new DataIntervalBoundaries<TX>(
                relevantFrom: relevantFrom,
                relevantTo: relevantTo,
                dataFrom: default,
                dataTo: default);
        }

        return new DataIntervalBoundaries<TX>(
            relevantFrom: relevantFrom,
            relevantTo: relevantTo,
            dataFrom: points[0].X,
            dataTo: points[points.Count - 1].X);
    }

    /// <summary>
    /// Two-pointer merge of two X-sorted lists into a new list; at equal X one point is kept,
    /// chosen by prioritizeAnother, and any leftover tail is appended. Example: ours {1,3,5} and
    /// another {3,4}, prioritizing another, give {1,3 from another,4,5}.
    /// </summary>
    private static List<TDataPoint> MergeUnion(
        StoredDataInterval<TX, TDataPoint> our,
        StoredDataInterval<TX, TDataPoint> another,
        bool prioritizeAnother)
    {
        var list1 = our.points;
        var index1 = 0;
        var index2 = 0;
        var capacity = Math.Max(another.points.Count, list1.Count);

        var list = new List<TDataPoint>(capacity);

        while (index1 < list1.Count && index2 < another.points.Count)
        {
            var point1 = list1[index1];
            var point2 = another.points[index2];

            var comparisonResult = point1.X.CompareTo(point2.X);
            if (comparisonResult > 0)
            {
                list.Add(point2);
                index2++;
            }
            else if (comparisonResult < 0)
            {
                list.Add(point1);
                index1++;
            }
            else
            {
                // Add the new one in case it's required outside.
                list.Add(prioritizeAnother ? point2 : point1);
                index1++;
                index2++;
            }
        }

        if (index1 >= list1.Count && index2 < another.points.Count)
        {
            list.AddRange(another.points.GetRange(index2, another.points.Count - index2));
        }

        if (index1 < list1.Count && index2 >= another.points.Count)
        {
            list.AddRange(list1.GetRange(index1, list1.Count - index1));
        }

        return list;
    }

    /// <summary>
    /// Keeps every primary point and takes only secondary points strictly before the primary
    /// relevantFrom or strictly after its relevantTo. Example: primary range [10,20] with {10,15}
    /// and secondary {5,12,18,25} give {5,10,15,25}.
    /// </summary>
    private static List<TDataPoint> OverrideRelevantUnion(
        StoredDataInterval<TX, TDataPoint> our,
        StoredDataInterval<TX, TDataPoint> another,
        bool prioritizeAnother)
    {
        List<TDataPoint> primaryPoints;
        List<TDataPoint> secondaryPoints;

        TX primaryRelevantFrom;
        TX primaryRelevantTo;

        if (prioritizeAnother)
        {
            primaryPoints = another.points;
            secondaryPoints = our.points;

            primaryRelevantFrom = another.relevantFrom;
            primaryRelevantTo = another.relevantTo;
        }
        else
        {
            primaryPoints = our.points;
            secondaryPoints = another.points;

            primaryRelevantFrom = our.relevantFrom;
            primaryRelevantTo = our.relevantTo;
        }

        var capacity = Math.Max(primaryPoints.Count, secondaryPoints.Count);
        var result = new List<TDataPoint>(capacity);

        // First add all points that are less than relevantFrom from secondary points
        int index;
        for (index = 0; index < secondaryPoints.Count; index++)
        {
            var point = secondaryPoints[index];
            if (point.X.CompareTo(primaryRelevantFrom) >= 0)
            {
                break;
            }

            result.Add(point);
        }

        // Then add all primary
        result.AddRange(primaryPoints);

        // Lastly, add points that are greater than relevantTo from secondary points
        for (index = secondaryPoints.Count - 1; index >= 0; index--)
        {
            if (secondaryPoints[index].X.CompareTo(primaryRelevantTo) <= 0)
            {
                break;
            }
        }

        // index is the last secondary point at or below relevantTo, and everything after it is
        // appended; -1 means the whole secondary list lies beyond the range.
        if (index < secondaryPoints.Count - 1)
        {
            result.AddRange(index == -1 ? secondaryPoints : secondaryPoints.GetRange(index + 1, secondaryPoints.Count - index - 1));
        }

        return result;
    }

    #endregion

    public void Union(
        StoredDataInterval<TX, TDataPoint> another,
        DataIntervalUnionMode mode = DataIntervalUnionMode.Merge,
        bool prioritizeAnother = true)
    {
        if (another is null)
        {
            throw new ArgumentNullException(nameof(another));
        }

        // The old range is captured before widening, because OverrideRelevant must treat our own
        // points as covering only that old range.
        var ourRelevantFrom = relevantFrom;
        var ourRelevantTo = relevantTo;
        // This classifies another against us, so each case widens our range just enough to cover
        // both.
        var intersection = Intersects(another);
        if (intersection is IntervalIntersectionType.Unknown)
        {
            throw new InvalidOperationException(string.Format(
                "Intervals our[{0}, {1}] and another[{2}, {3}] don't intersect, so we can't become union of them.",
                relevantFrom,
                relevantTo,
                another.relevantFrom,
                another.relevantTo));
        }

        switch (intersection)
        {
            case IntervalIntersectionType.LeftInOurs:
                relevantTo = another.relevantTo;
                break;
            case IntervalIntersectionType.RightInOurs:
                relevantFrom = another.relevantFrom;
                break;
            case IntervalIntersectionType.IncludesOurs:
                relevantFrom = another.relevantFrom;
                relevantTo = another.relevantTo;
                break;
            case IntervalIntersectionType.IncludedInOurs:
                break;
            default:
                throw new InvalidOperationException("Unsupported intersection type " + intersection);
        }

        List<TDataPoint> unionPoints;
        switch (mode)
        {
            case DataIntervalUnionMode.Merge:
                // MergeUnion reads only the point lists, so the already widened range does not
                // affect it.
                unionPoints = MergeUnion(this, another, prioritizeAnother);
                break;

            case DataIntervalUnionMode.OverrideRelevant:
                // A temporary interval carries our old range with a copy of our points; its
                // constructor checks those points against that range.
                unionPoints = OverrideRelevantUnion(
                    new StoredDataInterval<TX, TDataPoint>(ourRelevantFrom, ourRelevantTo, points),
                    another,
                    prioritizeAnother);
                break;

            default:
                throw new InvalidOperationException("Unsupported union mode " + mode);
        }

        points = unionPoints;
    }

    /// <summary>
    ///  Return closed interval of saved points that are included in our relevant points. 
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Throws exception if our data is not included in the specified interval
    /// </exception>
    public TDataPoint[] GetPointsBetween(TX from, TX to, bool includeOneBefore = false)
    {
        if (from.CompareTo(to) > 0)
        {
            throw new InvalidOperationException("From coordinate " + from + " is greater than to coordinate " + to);
        }

        // The requested range must sit inside the relevant range, even though points there may be
        // sparse or absent.
        if (!Includes(from, to))
        {
            throw new InvalidOperationException(string.Format(
                "We can't extract points from interval [{2}, {3}], " +
                "because it's not included in our relevant interval [{0}, {1}].",
                relevantFrom,
                relevantTo,
                from,
                to));
        }

        if (points.Count is 0)
        {
            return new TDataPoint[0];
        }

        int p;
        // p ends at the first point with X >= from, or at Count if there is none.
        for (p = 0; p < points.Count; p++)
        {
            if (points[p].X.CompareTo(from) < 0)
            {
                continue;
            }

            break;
        }

        int q;
        // q ends at the last point with X <= to, or at -1 if there is none.
        for (q = points.Count - 1; q >= 0; q--)
        {
            if (points[q].X.CompareTo(to) <= 0)
            {
                break;
            }
        }

        // Steps p back one point unless a point sits exactly at from or p is 0. Example: for X
        // {1,3,5,7}, from 4 to 6 gives {5}, or {3,5} with the flag; from 4 to 4 gives nothing, or
        // {3} with the flag.
        if (includeOneBefore && (p >= points.Count || (p is not 0 && points[p].X.Equals(from) is false)))
        {
            p--;
        }

        // q < p means no point falls inside [from, to].
        if (q < p)
        {
            return new TDataPoint[0];
        }

        var result = new TDataPoint[q - p + 1];
        points.CopyTo(p, result, 0, q - p + 1);

        return result;
    }

    /// <summary>
    /// Get point at or to the left of the specified coordinate.
    /// </summary>
    public bool GetPointAtOrToTheLeft(TX coord, out TDataPoint point)
    {
        if (Includes(coord) is false)
        {
            throw new InvalidOperationException($"We can't get point at the coordinate {coord}, because it's not included in our relevant interval [{relevantFrom}, {relevantTo}].");
        }

        point = default;
            
        if (points.Count is 0)
        {
            return false;
        }

        var index = 0;

        // Linear scan to the first point with X > coord; the point just before it is the answer.
        while (index < points.Count && points[index].X.CompareTo(coord) <= 0)
        {
            index++;
        }

        if (index is 0)
        {
            // Our first point is after the specified coordinate.
            return false;
        }

        // Return the last point that is smaller or equal to specified 
        point = points[index - 1];
        return true;
    }

    public bool GetPointToTheRight(TX coord, out TDataPoint point)
    {
        if (Includes(coord) is false)
        {
            throw new InvalidOperationException($"We can't get point at the coordinate {coord}, because it's not included in our relevant interval [{relevantFrom}, {relevantTo}].");
        }

        point = default;

        if (points.Count is 0)
        {
            return false;
        }

        var index = 0;

        // Same scan as the left lookup, but the first point with X strictly above coord is
        // returned, so a point exactly at coord is skipped.
        while (index < points.Count && points[index].X.CompareTo(coord) <= 0)
        {
            index++;
        }

        // Every point is at or before coord.
        if (index >= points.Count)
        {
            return false;
        }

        point = points[index];
        return true;
    }
}
