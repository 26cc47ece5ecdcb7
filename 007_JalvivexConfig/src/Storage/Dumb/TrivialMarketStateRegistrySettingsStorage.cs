using Jalvivex.Config.Custom;

// ReSharper disable once CheckNamespace
namespace Jalvivex.Config.Storage
{
    /// <summary>
    /// No stored settings: every market keeps its default cover destination.
    /// </summary>
    public class TrivialMarketStateRegistrySettingsStorage : IMarketStateRegistrySettingsStorage
    {
        public EnumAndStringList CoverDestinationSettings { get; } = new EnumAndStringList();
    }
}
