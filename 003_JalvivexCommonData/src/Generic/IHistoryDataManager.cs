/*
 * Hands out data providers, either typed from settings or untyped from parameters.
 */
using Jalvivex.Common.Data.Generic.Provider;

namespace Jalvivex.Common.Data.Generic;

public interface IHistoryDataManager
{
    TDataProvider GetProvider<TDataProvider>(IDataProviderSettings settings);
    object GetProvider(IDataProviderParameters parameters);
}
