/*
 * Consumer key and secret settings in three layers: the plain values, a backend that adds a
 * HasValue flag for each, and a frontend that is also ISettings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Framework.Twitter {
    public interface ITwitterManagerSettings {
        string ConsumerKey { get; set; }
        string ConsumerSecret { get; set; }
    }

    public interface ITwitterManagerSettingsBackend : ITwitterManagerSettings, ISettingsBackend {
        bool ConsumerKeyHasValue { get; set; }
        bool ConsumerSecretHasValue { get; set; }
    }

    public interface ITwitterManagerSettingsFrontend : ITwitterManagerSettings, ISettings {
    }
}
