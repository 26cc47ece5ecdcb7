/*
 * Read-only access to a list of market and string pairs named CoverDestinationSettings.
 */
using Jalvivex.Config.Custom;

// ReSharper disable once CheckNamespace
namespace Jalvivex.Config.Storage
{
    public interface IMarketStateRegistrySettingsStorage
    {
        EnumAndStringList CoverDestinationSettings { get; }
    }
}
