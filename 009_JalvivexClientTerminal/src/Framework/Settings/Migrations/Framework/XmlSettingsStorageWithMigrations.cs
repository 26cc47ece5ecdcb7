/*
 * Settings storage that brings old XML files up to the current migration version while loading.
 * ReadFromStream first reads the stored version with XPath and rewinds the stream. When that
 * version equals CurrentSettingVersion it loads the stream directly; otherwise it runs MigrateUp
 * into a new memory stream and loads that. Any exception is logged and reported as
 * MigrationException with no settings. New documents start with a version entry already at the
 * current version, so they never need migrating.
 */
using Jalvivex.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework
{
    public class XmlSettingsStorageWithMigrations : XmlSettingsStorage
    {
        /// <summary>
        /// Key of the version element.
        /// </summary>
        public const string VersionKeyName = "FileVersion";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// XPath of the stored version value.
        /// </summary>
        public static readonly string VersionElementPath = GetVersionPropertyXPath(Property.NameOf<SettingsVersionBackend, long>(vb => vb.CurrentVersion));
        /// <summary>
        /// XPath of the stored flag telling whether the version has a value.
        /// </summary>
        public static readonly string VersionHasValueElementPath = GetVersionPropertyXPath(Property.NameOf<SettingsVersionBackend, bool>(vb => vb.CurrentVersionHasValue));

        /// <summary>
        /// Builds an XPath to a property's value attribute inside the SettingsVersionBackend
        /// complex item stored under the "FileVersion" key of the root dictionary. The type test
        /// matches the full name followed by ", ", so the assembly part of the stored type name is
        /// ignored.
        /// </summary>
        private static string GetVersionPropertyXPath(string propertyName)
        {
            return string.Format(
                "/Dictionary[@name='Root']/Items/Item/Complex[starts-with(@type, '{0}, ') and ../Simple/@value='{1}']/Properties/Simple[@name='{2}']/@value",
                typeof(SettingsVersionBackend).FullName, VersionKeyName, propertyName);
        }

        private readonly ISettingsMigrationManager migrationManager;

        public XmlSettingsStorageWithMigrations(string path, bool noLayout)
            : this(path, noLayout, SettingsMigrationManager.Instance)
        {

        }

        public XmlSettingsStorageWithMigrations(string path, bool noLayout, ISettingsMigrationManager migrationManager)
            : base(path, noLayout, true)
        {
            if (migrationManager == null)
            {
                throw new ArgumentNullException("migrationManager");
            }

            this.migrationManager = migrationManager;
            // Loading comes after migrationManager is assigned because ProduceNewDocument and
            // ReadFromStream both read it.
            LoadSettings();
        }

        protected override Dictionary<string, ISettingsBackend> ProduceNewDocument()
        {
            return new Dictionary<string, ISettingsBackend>
                       {
                           {
                               VersionKeyName, new SettingsVersionBackend {
                                                    CurrentVersion = migrationManager.CurrentSettingVersion,
                                                    CurrentVersionHasValue = true
                                                }
                           },
                       };
        }

        protected override StreamReadResult ReadFromStream(MemoryStream stream, out IDictionary<string, ISettingsBackend> loadedSettings)
        {
            try
            {
                return MigrateIfRequired(stream, out loadedSettings);
            }
            catch (Exception e)
            {
                logger.Warn(e, "Error during settings migration");
                loadedSettings = null;
                return StreamReadResult.MigrationException;
            }
        }

        private StreamReadResult MigrateIfRequired(MemoryStream stream, out IDictionary<string, ISettingsBackend> loadedSettings)
        {
            long version;
            // CloseInput is false so the stream survives this read and can be rewound and read
            // again.
            using (var currentVersionReader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
            {
                version = GetVersion(currentVersionReader);
            }
            stream.Position = 0;

            // Any difference triggers MigrateUp, including a file newer than every known
            // migration. In that case no migration runs, but the stored version is rewritten to
            // CurrentSettingVersion.
            if (version == migrationManager.CurrentSettingVersion)
            {
                return base.ReadFromStream(stream, out loadedSettings);
            }
            else
            {
                using (var updatedStream = new MemoryStream())
                {
                    var settings = new XmlWriterSettings { Encoding = Encoding.UTF8, CloseOutput = false };
                    // migrating
                    using (var output = XmlWriter.Create(updatedStream, settings))
                    {
                        using (var input = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
                        {
                            migrationManager.MigrateUp(input, output, version);
                        }
                    }
                    // Rewound so the base reader parses the migrated XML from the start.
                    updatedStream.Position = 0;

                    return base.ReadFromStream(updatedStream, out loadedSettings);
                }
            }
        }

        /// <summary>
        /// Returns the version of the loaded settings, or 0 when there is no "FileVersion" entry.
        /// </summary>
        public long GetVersion()
        {
            var element = (ISettingsVersion)Load(VersionKeyName);
            if (element == null)
                return 0;

            return element.CurrentVersion;
        }

        public static long GetVersion(XmlReader reader)
        {
            var xpathDocument = new XPathDocument(reader);
            XPathNavigator xpathNavigator = xpathDocument.CreateNavigator();

            // Only the first has-value flag matters. "True" falls through to read the value, any
            // other boolean returns the backend default of 1, and no flag at all also falls
            // through. Convert.ToBoolean throws on text that is not a boolean.
            foreach (XPathNavigator navigator in xpathNavigator.Select(VersionHasValueElementPath))
            {
				if (Convert.ToBoolean(navigator.Value))
				{
					break;
				}
				return new SettingsVersionBackend().CurrentVersion;
            }

            // Returns the first stored version value, or 0 when none is found. For example, a
            // "True" flag with value "3" gives 3, while a "False" flag gives 1.
            foreach (XPathNavigator navigator in xpathNavigator.Select(VersionElementPath))
            {
                return Convert.ToInt64(navigator.Value);
            }

            return 0;
        }
    }
}
