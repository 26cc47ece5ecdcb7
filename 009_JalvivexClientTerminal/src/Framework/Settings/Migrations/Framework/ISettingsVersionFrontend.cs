/*
 * A settings version that is also a settings object, with no members of its own.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework {
    public interface ISettingsVersionFrontend : ISettingsVersion, ISettings {
    }
}
