/*
 * Abstract root for settings migrations: the constructor finds JalvivexSettingsMigrationAttribute
 * on the runtime type and stores its version, which XsltMigrationBase uses to locate its
 * stylesheet. Construction throws InvalidOperationException when the attribute is absent, so a
 * misconfigured migration fails as soon as it is created, before Up can run.
 */
using System;
using System.Reflection;
using System.Xml;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;
using SettingsMigrations = Jalvivex.ClientTerminal.Framework.Settings.Migrations.SettingsMigrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    /// <summary>
    /// Every concrete migration must carry JalvivexSettingsMigrationAttribute, and its version is
    /// read once, at construction time.
    /// </summary>
    public abstract class JalvivexSettingsMigrationBase : ISettingsMigration
    {
        private readonly SettingsMigrations migrationVersion;

        public abstract void Up(XmlReader input, XmlWriter output);

        protected JalvivexSettingsMigrationBase()
        {
            // Searches only the concrete type, not its base classes, so a subclass of a tagged
            // migration that lacks its own attribute throws.
            var attributes = GetType().GetCustomAttributes(typeof (JalvivexSettingsMigrationAttribute), false);
            if (attributes.Length < 1)
            {
                throw new InvalidOperationException(GetType().Name + " should have " +
                                                    typeof (JalvivexSettingsMigrationAttribute).Name + " attached to it");
            }
            var migrationAttribute = (JalvivexSettingsMigrationAttribute) attributes[0];
            migrationVersion = migrationAttribute.Version;
        }

        protected SettingsMigrations MigrationVersion
        {
            get { return migrationVersion; }
        }
    }
}
