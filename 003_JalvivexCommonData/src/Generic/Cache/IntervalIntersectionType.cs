namespace Jalvivex.Common.Data.Generic.Cache;

/// <summary>
/// How a stored interval meets another one, seen from the other one (see StoredDataInterval.Intersects).
/// </summary>
public enum IntervalIntersectionType
{
    /// <summary>The intervals don't meet.</summary>
    Unknown,
    LeftInOurs,
    RightInOurs,
    IncludedInOurs,
    IncludesOurs,
}
