using System;

namespace Jalvivex.Common.Data.Generic.Points;

/// <summary>
/// Describes single X-Y point and point with Value2 (used in EFP points).
/// </summary>
public interface IXyyDataPoint<out TX, out TY> :
    IXyDataPoint<TX, TY>
    where TX : IComparable
    where TY : IComparable
{
    /// <summary>
    /// Second value carried alongside Y at the same X.
    /// </summary>
    TY Y2 { get; }
}
