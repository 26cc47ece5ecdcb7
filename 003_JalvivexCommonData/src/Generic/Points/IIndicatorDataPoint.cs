/*
 * A point that adds a comparable Indicator value to its X coordinate.
 */
using System;

namespace Jalvivex.Common.Data.Generic.Points;

public interface IIndicatorDataPoint<out TX, out TY>
    : IDataPoint<TX>
    where TX : IComparable
    where TY : IComparable
{
    TY Indicator { get; }
}
