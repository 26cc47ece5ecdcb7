namespace Jalvivex.Common.Data.Generic.Cache;

/// <summary>
/// Chooses how a stored interval combines its points with an overlapping interval.
/// </summary>
public enum DataIntervalUnionMode
{
    /// <summary>Merge intervals.</summary>
    Merge,

    /// <summary>Override points in relevant intervals such as we have all data between them.</summary>
    OverrideRelevant,
}
