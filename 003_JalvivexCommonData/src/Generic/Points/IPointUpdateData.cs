/*
 * Pairs a changed point with the PointChangeAction that says whether it was added, updated or
 * ignored.
 */
using System;
using Jalvivex.Common.Data.Generic.Cache;

namespace Jalvivex.Common.Data.Generic.Points;

public interface IPointUpdateData<TX, out TDataPoint>
    where TX : IComparable
    where TDataPoint : IDataPoint<TX>
{
    TDataPoint DataPoint { get; }

    PointChangeAction Action { get; }
}
