/*
 * Reports what an update did to a cached point: appended, replaced or dropped.
 */
namespace Jalvivex.Common.Data.Generic.Cache;

public enum PointChangeAction
{
    Added,
    Updated,
    Ignore,
}
