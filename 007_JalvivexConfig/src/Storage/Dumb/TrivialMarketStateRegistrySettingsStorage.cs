using Jalvivex.Config.Custom;

namespace Jalvivex.Config.Storage.Dumb
{
    /// <summary>
    /// No stored settings: every market keeps its default cover destination.
    /// </summary>
    public class TrivialMarketStateRegistrySettingsStorage : IMarketStateRegistrySettingsStorage
    {
        public EnumAndStringList CoverDestinationSettings { get; } = new EnumAndStringList();
    }
}
