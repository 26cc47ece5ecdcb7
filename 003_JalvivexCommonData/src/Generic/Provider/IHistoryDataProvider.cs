using Jalvivex.Common.Threading.Tasks;

namespace Jalvivex.Common.Data.Generic.Provider;

public interface IHistoryDataProvider<out TSettings>
    where TSettings : IDataProviderSettings
{
    /// <summary>
    /// Settings this provider was created with.
    /// </summary>
    TSettings Settings { get; }
}
