/*
 * Writes settings in the older format to memory and reads their version. It then runs a migration
 * manager built from the terminal types that load here and reads the output back with
 * ReadingStorage. The test checks that a version item was added at the host version and that the
 * list item's value was corrected. The second test only checks the version that the shared manager
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;
using Xunit;

namespace Terminal.Tests.Framework.Settings
{
    public class SettingsMigrationTests
    {
        /// <summary>
        /// The terminal's types that load here, where its WPF types don't.
        /// </summary>
        private static IEnumerable<Type> TerminalTypes()
        {
            // GetTypes throws ReflectionTypeLoadException when some types can't load; e.Types
            // holds null in their places, and those are dropped.
            try { return typeof(AddVersionItemMigration).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(type => type != null); }
        }

        [Fact]
        public void SettingsOfAnOldVersionAreMigrated()
        {
            // Written before the version item and the Trasform fix: version 0, a misspelt value.
            var list = new ListSettingsBackend { PersistId = "List", ItemsHasValue = true };
            list.Items.Add(new ItemBackend { Name = "Trasform" });
            var old = new MemoryStream();
            XmlSettingsStorage.DoSaveToStream(new Dictionary<string, ISettingsBackend> { { "List", list } }, old);
            // GetVersion reads through the stream, so it is rewound twice: once before GetVersion
            // and once more before MigrateUp reads it from the start.
            old.Position = 0;
            long version = XmlSettingsStorageWithMigrations.GetVersion(XmlReader.Create(old));
            old.Position = 0;
            var manager = SettingsMigrationManager.CreateTestingInstance(TerminalTypes());

            var migrated = new MemoryStream();
            // CloseOutput false keeps the migrated MemoryStream open after the writer closes, so
            // it can be rewound and read.
            manager.MigrateUp(XmlReader.Create(old), XmlWriter.Create(migrated, new XmlWriterSettings { CloseOutput = false }), version);
            migrated.Position = 0;
            var settings = ReadingStorage.Read(migrated);

            // A file with no version item reads as version 0.
            Assert.Equal(0, version);
            var fileVersion = Assert.IsType<SettingsVersionBackend>(settings[XmlSettingsStorageWithMigrations.VersionKeyName]);
            Assert.Equal((long)SettingsMigrations.HostValue, fileVersion.CurrentVersion);
            Assert.Equal("Transform", Assert.Single(((ListSettingsBackend)settings["List"]).Items).Name);
        }

        [Fact]
        public void TheSharedManagerIsBuiltThoughSomeLoadedTypesDoNotLoad()
        {
            // the terminal's WPF types don't load here, so scanning its assembly meets them
            Assert.Equal((long)SettingsMigrations.HostValue, SettingsMigrationManager.Instance.CurrentSettingVersion);
        }
    }
}
