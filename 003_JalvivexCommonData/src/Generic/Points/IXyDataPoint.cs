using System;

namespace Jalvivex.Common.Data.Generic.Points;

/// <summary>
/// Describes single X-Y point.
/// </summary>
public interface IXyDataPoint<out TX, out TY>
    : IDataPoint<TX>
    where TX : IComparable
    where TY : IComparable
{
    /// <summary>
    /// Value at coordinate X.
    /// </summary>
    TY Y { get; }
}
