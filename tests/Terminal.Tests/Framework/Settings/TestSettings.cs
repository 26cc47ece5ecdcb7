/*
 * Supplies the settings types the settings tests build on. ItemBackend is a list member that
 * notifies on Name. ListSettingsBackend holds the items and their has-value flag. ListSettings
 * wraps those items in a binding collection tied to that flag and to itself. ReadingStorage reads
 * XML settings without running the storage constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Xunit;

namespace Terminal.Tests.Framework.Settings
{
    public class ItemBackend : SettingsBindingListMemberBase
    {
        /// <summary>
        /// The setter stores and notifies on every set, equal value or not.
        /// </summary>
        protected string name;

        public virtual string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged(() => Name); }
        }
    }

    /// <summary>
    /// The attribute names ListSettings as the frontend type built over this backend.
    /// </summary>
    [FrontendSettingsType(typeof(ListSettings))]
    public class ListSettingsBackend : AbstractSettingsBackend
    {
        public List<ItemBackend> Items { get; set; } = new List<ItemBackend>();
        public bool ItemsHasValue { get; set; }
    }

    public abstract class ListSettings : AbstractSettings
    {
        protected ListSettings(ListSettingsBackend backend)
            : base(backend)
        {
            // The wrapper reads and writes ItemsHasValue through these lambdas and gets this
            // settings object as owner. That is the path by which an item edit reaches the owning
            // settings' Saving.
            Items = new SettingsBindingListCollectionWrapper<ItemBackend>(backend.Items, () => backend.ItemsHasValue, b => backend.ItemsHasValue = b, this);
        }

        public IList<ItemBackend> Items { get; }
    }

    /// <summary>
    /// Reads as the storage does. Made without its constructor, whose save thread needs Windows.
    /// </summary>
    public class ReadingStorage : XmlSettingsStorage
    {
        /// <summary>
        /// Never run: Read makes the object with GetUninitializedObject.
        /// </summary>
        private ReadingStorage() : base(null, true, true)
        {
        }

        public static IDictionary<string, ISettingsBackend> Read(Stream stream)
        {
            var storage = (ReadingStorage)RuntimeHelpers.GetUninitializedObject(typeof(ReadingStorage));
            // Copies from the stream's current position into a new stream rewound to 0, so the
            // caller must position the stream first.
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            memory.Position = 0;
            // A failed read fails the calling test here instead of returning partial settings.
            Assert.Equal(StreamReadResult.Success, storage.ReadFromStream(memory, out var settings));
            return settings;
        }
    }
}
