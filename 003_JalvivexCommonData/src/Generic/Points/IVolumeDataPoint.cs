/*
 * A point that adds a comparable Volume value to its X coordinate.
 */
using System;

namespace Jalvivex.Common.Data.Generic.Points;

public interface IVolumeDataPoint<out TX, out TY>
    : IDataPoint<TX>
    where TX : IComparable
    where TY : IComparable
{
    TY Volume { get; }
}
