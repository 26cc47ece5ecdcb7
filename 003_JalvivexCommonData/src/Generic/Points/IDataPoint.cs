/*
 * Base point contract: each cached point exposes the comparable X that orders it.
 */
using System;

namespace Jalvivex.Common.Data.Generic.Points;

public interface IDataPoint<out TX> where TX : IComparable
{
    TX X { get; }
}
