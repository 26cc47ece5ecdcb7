/*
 * Immutable value holding two ranges: the relevant range of an interval or of a gap still to
 * fetch, and a data range taken from actual point X values.
 */
using System;

namespace Jalvivex.Common.Data.Generic.Cache;

public struct DataIntervalBoundaries<TX> where TX : IComparable
{
    private readonly TX relevantFrom;
    private readonly TX dataFrom;
    private readonly TX relevantTo;
    private readonly TX dataTo;

    /// <summary>
    /// Arguments come in relevant-then-data order, which differs from the field order; the cache
    /// code passes them by name.
    /// </summary>
    public DataIntervalBoundaries(
        TX relevantFrom,
        TX relevantTo,
        TX dataFrom,
        TX dataTo)
    {
        this.relevantFrom = relevantFrom;
        this.relevantTo = relevantTo;
        this.dataFrom = dataFrom;
        this.dataTo = dataTo;
    }

    public TX RelevantFrom => relevantFrom;

    public TX DataFrom => dataFrom;

    public TX RelevantTo => relevantTo;

    public TX DataTo => dataTo;
        

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
        return $"[RelevantFrom = {relevantFrom}, RelevantTo = {relevantTo}, DataFrom = {dataFrom}, DataTo = {dataTo}]";
    }
}
