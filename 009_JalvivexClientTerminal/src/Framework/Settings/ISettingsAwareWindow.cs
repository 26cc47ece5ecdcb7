namespace Jalvivex.ClientTerminal.Framework.Settings {
    /// <summary>
    /// A settings aware window whose applier hands it settings of type TSettings.
    /// </summary>
    public interface ISettingsAwareWindow<TSettings> : ISettingsAwareWindow, ISettingsAware<TSettings> where TSettings : ISettings {
    }
}
