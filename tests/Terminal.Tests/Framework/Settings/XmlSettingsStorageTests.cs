using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;
using Xunit;

namespace Terminal.Tests.Framework.Settings
{
    public class XmlSettingsStorageTests
    {
        /// <summary>
        /// Reads as the storage does. Made without its constructor, whose save thread needs Windows.
        /// </summary>
        public class ReadingStorage : XmlSettingsStorage
        {
            private ReadingStorage() : base(null, true, true)
            {
            }

            public static IDictionary<string, ISettingsBackend> Read(Stream stream)
            {
                var storage = (ReadingStorage)RuntimeHelpers.GetUninitializedObject(typeof(ReadingStorage));
                var memory = new MemoryStream();
                stream.CopyTo(memory);
                memory.Position = 0;
                Assert.Equal(StreamReadResult.Success, storage.ReadFromStream(memory, out var settings));
                return settings;
            }
        }

        [Fact]
        public void WrittenSettingsReadBackEqual()
        {
            var list = new ListSettingsBackend { PersistId = "List", ItemsHasValue = true };
            list.Items.Add(new ItemBackend { Name = "a" });
            var settings = new Dictionary<string, ISettingsBackend>
            {
                { "FileVersion", new SettingsVersionBackend { PersistId = "FileVersion", CurrentVersion = 7, CurrentVersionHasValue = true } },
                { "List", list },
            };
            var stream = new MemoryStream();
            XmlSettingsStorage.DoSaveToStream(settings, stream);
            stream.Position = 0;

            var read = ReadingStorage.Read(stream);

            var version = Assert.IsType<SettingsVersionBackend>(read["FileVersion"]);
            Assert.Equal((7L, true, "FileVersion"), (version.CurrentVersion, version.CurrentVersionHasValue, version.PersistId));
            var readList = Assert.IsType<ListSettingsBackend>(read["List"]);
            Assert.True(readList.ItemsHasValue);
            Assert.Equal("a", Assert.Single(readList.Items).Name);
        }
    }
}
