/*
 * Hands out data providers resolved from a Windsor container and caches them by provider type plus
 * settings, so equal parameters share one instance. Every lookup and resolution runs under a
 * single lock, which also stops two callers from resolving the same provider twice.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Castle.MicroKernel;
using Castle.Windsor;

namespace Jalvivex.Common.Data.History
{
  public class WindsorHistoryDataManager : IHistoryDataManager
  {
    private readonly IWindsorContainer windsorContainer;
    private readonly object providerCacheSync = new object();
    private readonly Dictionary<IDataProviderParameters, object> providerCache =
      new Dictionary<IDataProviderParameters, object>();

    public WindsorHistoryDataManager(IWindsorContainer windsorContainer)
    {
      this.windsorContainer = windsorContainer;
    }

    public TDataProvider GetProvider<TDataProvider>(IDataProviderSettings settings)
    {
      // Both public entry points rebuild the key as DataProviderParameters, so cache hits depend
      // on that type's equality, whatever parameter object the caller passed.
      return (TDataProvider)GetProviderImpl(new DataProviderParameters(typeof(TDataProvider), settings));
    }

    public object GetProvider(IDataProviderParameters parameters)
    {
      return GetProviderImpl(new DataProviderParameters(parameters.Type, parameters.Settings));
    }

    private object GetProviderImpl(IDataProviderParameters parameters)
    {
      lock (providerCacheSync)
      {
        object provider;
        if (providerCache.TryGetValue(parameters, out provider))
        {
          // A cached provider that does not match the requested type for the same key raises an
          // error instead of being returned.
          if (!parameters.Type.IsInstanceOfType(provider))
            throw new InvalidOperationException("Wrong data provider type. Instead of " + parameters.Type.Name +
                                                " data provider for settings " + parameters.Settings + " is of type " +
                                                provider.GetType().Name);
          return provider;
        }

        // The settings are handed to the container as the constructor argument named settings.
        provider = windsorContainer.Resolve(parameters.Type, Arguments.FromProperties(new
        {
          settings = parameters.Settings
        }));
        providerCache.Add(parameters, provider);
        return provider;
      }
    }
  }
}
