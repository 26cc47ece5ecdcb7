using System;

namespace Jalvivex.Common.Data.Generic.Provider;

/// <summary>
/// Provider type and settings, equal by value so they can key a provider cache.
/// </summary>
public class DataProviderParameters : IDataProviderParameters, IEquatable<DataProviderParameters>
{
    public DataProviderParameters(Type type, IDataProviderSettings settings)
    {
        Type = type;
        Settings = settings;
    }

    public Type Type { get; }

    public IDataProviderSettings Settings { get; }

    public bool Equals(DataProviderParameters other)
    {
        return other is not null && Type == other.Type && Equals(Settings, other.Settings);
    }

    public override bool Equals(object obj) => Equals(obj as DataProviderParameters);

    public override int GetHashCode() => HashCode.Combine(Type, Settings);
}
