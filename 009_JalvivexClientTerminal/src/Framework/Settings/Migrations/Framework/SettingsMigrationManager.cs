/*
 * Upgrades stored settings XML through a chain of versioned migrations. Types implementing
 * ISettingsMigration and carrying SettingsMigrationAttribute are collected, either from all loaded
 * assemblies for the lazily built Instance or from an explicit list for tests. They are then
 * sorted by version, and duplicate versions are rejected. MigrateUp passes the input through each
 * migration newer than the starting version, feeding each migration's output to the next, and
 * finally rewrites the stored version fields to the last version reached. CurrentSettingVersion is
 * the highest known migration version, or 0 when there are none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework
{
    public class SettingsMigrationManager : ISettingsMigrationManager
    {
        private static readonly Type attributeType = typeof(SettingsMigrationAttribute);
        private static readonly Type migrationInterface = typeof(ISettingsMigration);

        /// <summary>
        /// Sorted ascending by version after construction; MigrateUp depends on this order to stop
        /// at toVersion.
        /// </summary>
        private readonly List<MigrationInfo> migrations;
        private readonly long maxVersion;

        private static SettingsMigrationManager instance;

        private SettingsMigrationManager(IEnumerable<MigrationInfo> migrationList)
        {
            migrations = new List<MigrationInfo>(migrationList);
            // Sorting uses MigrationInfo.CompareTo, which compares version only, so equal versions
            // end up adjacent and the loop below only needs to compare neighbours. For example,
            // versions 3, 1, 3 sort to 1, 3, 3 and throw at i = 2.
            migrations.Sort();

            if (migrations.Count > 0)
            {
                maxVersion = migrations[migrations.Count - 1].Version;
            }

            for (int i = 1; i < migrations.Count; i++)
            {
                if (migrations[i].Version == migrations[i - 1].Version)
                {
                    throw new InvalidOperationException(string.Format(
                        "Migrations {0} and {1} have the same version {2} and so we can't determine the order of their application.",
                        migrations[i].Migration.GetType().Name, migrations[i - 1].Migration.GetType().Name, migrations[i].Version));
                }
            }
        }

        private SettingsMigrationManager(IEnumerable<Type> migrationTypes)
            : this(GetInfos(migrationTypes))
        {
        }

        /// <summary>
        /// Lazily yields one entry per type that implements ISettingsMigration, has an
        /// assembly-qualified name and carries SettingsMigrationAttribute; other types are skipped.
        /// The migration object itself is not created here.
        /// </summary>
        private static IEnumerable<MigrationInfo> GetInfos(IEnumerable<Type> migrationTypes)
        {
            foreach (Type type in migrationTypes)
            {
                string typeName = type.AssemblyQualifiedName;
                if (migrationInterface.IsAssignableFrom(type) && typeName != null)
                {
                    object[] attributes = type.GetCustomAttributes(attributeType, true);
                    if (attributes.Length > 0)
                    {
                        var attribute = attributes[0] as SettingsMigrationAttribute;
                        if (attribute != null)
                        {
                            var info = new MigrationInfo(attribute.VersionNumber, type);
                            yield return info;
                        }
                    }
                }
            }
        }

        private static IEnumerable<MigrationInfo> GetMigrationsFromCurrentAssemblies()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var result = new List<MigrationInfo>();
            foreach (Assembly assembly in assemblies)
            {
                // Dynamic assemblies are skipped. For the others, a ReflectionTypeLoadException
                // still yields the types that did load, with the null slots for failed ones
                // removed.
                if (!assembly.IsDynamic)
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, t => t != null);
                    }
                    result.AddRange(GetInfos(types));
                }
            }
            return result;
        }

        public long CurrentSettingVersion
        {
            get { return maxVersion; }
        }

        public static ISettingsMigrationManager Instance
        {
            get
            {
                // Built on first access from the assemblies loaded at that moment; assemblies
                // loaded later are not scanned.
                if (instance == null)
                {
                    instance = new SettingsMigrationManager(GetMigrationsFromCurrentAssemblies());
                }
                return instance;
            }
        }

        /// <summary>
        /// Builds a separate manager from the given types without touching the shared Instance.
        /// </summary>
        public static ISettingsMigrationManager CreateTestingInstance(IEnumerable<Type> migrationTypes)
        {
            return new SettingsMigrationManager(migrationTypes);
        }

        /// <summary>
        /// This method disposes both input and output. Example with migrations 2, 4 and 5 and
        /// fromVersion 3: migration 2 is passed over, 4 and then 5 run in turn, and the version
        /// fields are written as 5. With toVersion 4 the loop stops before 5 and writes 4.
        /// </summary>
        public void MigrateUp(XmlReader input, XmlWriter output, long fromVersion, long toVersion = long.MaxValue)
        {
            using (output)
            {
                // Tracks the last migration whose version is at most toVersion, whether or not it
                // was applied; its version is what gets written back.
                MigrationInfo? lastMigration = null;
                //migrations are sorted in ascending order
                foreach (MigrationInfo migrationInfo in this.migrations)
                {
                    if (migrationInfo.Version > toVersion)
                    {
                        break;
                    }
                    lastMigration = migrationInfo;

                    if (fromVersion < migrationInfo.Version)
                    {
                        // Each step writes to a fresh UTF-8 memory buffer. The reader for the
                        // previous step is disposed once the migration has consumed it.
                        var segmentOutput = new MemoryStream();
                        using (XmlWriter segmentOutputXmlWriter = new XmlTextWriter(segmentOutput, Encoding.UTF8))
                        {
                            using (input)
                            {
                                migrationInfo.Migration.Up(input, segmentOutputXmlWriter);
                            }
                        }

                        // use this output in next migration
                        input = new XmlTextReader(segmentOutput.CreateShallowCopy());
                    }
                }

                using (input)
                {
                    #region Sewing broken XML

                    // The result of the chain, or the untouched input if nothing ran, is loaded as
                    // a DOM so the version values can be patched before it is saved to output.
                    var inputXml = new XmlDocument();
                    inputXml.Load(input);

                    XmlNodeList versionNodes = inputXml.SelectNodes(XmlSettingsStorageWithMigrations.VersionElementPath);
                    if (versionNodes != null)
                    {
                        foreach (XmlAttribute node in versionNodes)
                        {
                            // Every matched version value becomes the last reached version,
                            // formatted in invariant culture. It becomes "0" when no migration is
                            // at or below toVersion.
                            node.Value = !lastMigration.HasValue
                                ? "0"
                                : lastMigration.Value.Version.ToString(CultureInfo.InvariantCulture);
                        }
                    }

                    XmlNodeList versionHasValueNodes = inputXml.SelectNodes(XmlSettingsStorageWithMigrations.VersionHasValueElementPath);
                    if (versionHasValueNodes != null)
                    {
                        foreach (XmlAttribute node in versionHasValueNodes)
                        {
                            // The has-value flags are forced to "True" so the patched version is
                            // read as set rather than falling back to a default.
                            node.Value = "True";
                        }
                    }

                    inputXml.Save(output);

                    #endregion
                }
            }
        }

        /// <summary>
        /// Pairs a migration version with its type; CompareTo orders by version alone.
        /// </summary>
        private struct MigrationInfo : IComparable<MigrationInfo>
        {
            private readonly long version;
            private readonly Type migrationType;
            private ISettingsMigration migration;

            public MigrationInfo(long version, Type migrationType)
            {
                this.version = version;
                this.migrationType = migrationType;
                this.migration = null;
            }

            public long Version
            {
                get { return version; }
            }

            public ISettingsMigration Migration
            {
                get
                {
                    if (migration == null)
                    {
                        // Created on demand through the type's public parameterless constructor,
                        // so a migration without one fails here when first used.
                        migration = (ISettingsMigration)Activator.CreateInstance(migrationType);
                    }
                    return migration;
                }
            }

            public int CompareTo(MigrationInfo other)
            {
                return version.CompareTo(other.version);
            }
        }

        /// <summary>
        /// Copies every remaining node from reader to writer, one at a time, via WriteShallowNode;
        /// null arguments are rejected.
        /// </summary>
        public static void JustCopy(XmlReader reader, XmlWriter writer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            while (reader.Read())
            {
                WriteShallowNode(reader, writer);
            }
        }

        /// <summary>
        /// Writes only the reader's current node, not its subtree. Elements get their start tag and
        /// attributes, and self-closing ones are closed at once; their content and end tags arrive
        /// as later nodes. Node types not listed, such as None, write nothing.
        /// </summary>
        public static void WriteShallowNode(XmlReader reader, XmlWriter writer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                    writer.WriteAttributes(reader, true);
                    if (reader.IsEmptyElement)
                    {
                        writer.WriteEndElement();
                    }
                    break;
                case XmlNodeType.Text:
                    writer.WriteString(reader.Value);
                    break;
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    writer.WriteWhitespace(reader.Value);
                    break;
                case XmlNodeType.CDATA:
                    writer.WriteCData(reader.Value);
                    break;
                case XmlNodeType.EntityReference:
                    writer.WriteEntityRef(reader.Name);
                    break;
                case XmlNodeType.ProcessingInstruction:
                case XmlNodeType.XmlDeclaration:
                    writer.WriteProcessingInstruction(reader.Name, reader.Value);
                    break;
                case XmlNodeType.DocumentType:
                    writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"), reader.Value);
                    break;
                case XmlNodeType.Comment:
                    writer.WriteComment(reader.Value);
                    break;
                case XmlNodeType.EndElement:
                    writer.WriteFullEndElement();
                    break;
            }
        }
    }
}
