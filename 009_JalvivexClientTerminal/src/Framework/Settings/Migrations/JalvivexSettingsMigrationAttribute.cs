/*
 * Marks a class as a settings migration, handing the SettingsMigrations value to the base
 * attribute as a long while keeping the typed enum for Version.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    /// <summary>
    /// Inherited = false means a subclass of a migration must declare its own version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class JalvivexSettingsMigrationAttribute : SettingsMigrationAttribute
    {
        private readonly SettingsMigrations version;

        public JalvivexSettingsMigrationAttribute(SettingsMigrations version) 
            : base((long) version)
        {
            this.version = version;
        }

        public SettingsMigrations Version
        {
            get { return version; }
        }
    }
}
