/*
 * Update site setting, with a backend that records whether UpdateSite has a value and a frontend
 * that is ISettings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Framework.Updates {
    public interface IUpdateManagerSettings {
        string UpdateSite { get; set; }
    }

    public interface IUpdateManagerSettingsBackend : IUpdateManagerSettings, ISettingsBackend {
        bool UpdateSiteHasValue { get; set; }
    }

    public interface IUpdateManagerSettingsFrontend : IUpdateManagerSettings, ISettings {
    }
}
