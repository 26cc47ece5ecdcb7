/*
 * An X-Y point that also carries Open, High, Low and Close values of one comparable type.
 */
using System;

namespace Jalvivex.Common.Data.Generic.Points;

public interface IOhlcDataPoint<out TX, out TY>
    : IXyDataPoint<TX, TY>
    where TX : IComparable
    where TY : IComparable
{
    TY Open { get; }

    TY High { get; }

    TY Low { get; }

    TY Close { get; }
}
