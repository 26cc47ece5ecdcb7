using System;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework
{
    /// <summary>
    /// All settings migrations should be decorated with this attribute. Otherwise application won't be able to instantiate and use it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class SettingsMigrationAttribute : Attribute
    {
        /// <summary>
        /// Compared numerically against other migrations. It must be unique across all loaded
        /// migrations and greater than the file version for the migration to run.
        /// </summary>
        private readonly long version;

        public SettingsMigrationAttribute(long version)
        {
            this.version = version;
        }

        /// <summary>
        /// Version number for this migration.
        /// </summary>
        public long VersionNumber
        {
            get { return version; }
        }
    }
}
