/*
 * Settings versioning: a version number stored as a backend value, migrations that rewrite
 * settings XML from a reader to a writer, and a manager that runs migrations between two versions.
 * toVersion defaults to long.MaxValue, which sets no upper bound.
 */
using System.Xml;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework {
    public interface ISettingsVersion {
        long CurrentVersion { get; set; }
    }

    public interface ISettingsVersionBackend : ISettingsVersion, ISettingsBackend {
        bool CurrentVersionHasValue { get; set; }
    }

    public interface ISettingsMigration {
        void Up(XmlReader input, XmlWriter output);
    }

    public interface ISettingsMigrationManager {
        long CurrentSettingVersion { get; }
        void MigrateUp(XmlReader input, XmlWriter output, long fromVersion, long toVersion = long.MaxValue);
    }
}
