namespace Jalvivex.Common.Data.Generic.Provider;

/// <summary>
/// Settings a data provider is created with; equal settings share one provider.
/// </summary>
public interface IDataProviderSettings
{
}
