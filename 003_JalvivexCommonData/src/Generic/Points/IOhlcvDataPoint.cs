using System;

namespace Jalvivex.Common.Data.Generic.Points;

/// <summary>
/// Bar with open, high, low, close and traded volume at X.
/// </summary>
public interface IOhlcvDataPoint<out TX, out TY>
    : IOhlcDataPoint<TX, TY>, IVolumeDataPoint<TX, TY>
    where TX : IComparable
    where TY : IComparable
{
}
