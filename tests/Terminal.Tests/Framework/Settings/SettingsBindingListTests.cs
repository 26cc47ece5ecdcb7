/*
 * Edits an item through a settings binding list in two ways. The first goes through a proxy built
 * over a backend and checks that the edit reaches the backend and fires Saving once. The second
 * builds two lists directly and shows that an item read through a parent is copied into the
 * child's own list on edit.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Config.Reader.Impl.Inpc;
using Xunit;

namespace Terminal.Tests.Framework.Settings
{
    public class SettingsBindingListTests
    {
        [Fact]
        public void ItemChangeSavesTheOwningSettings()
        {
            // ItemsHasValue true makes the backend's own items the ones shown.
            var backend = new ListSettingsBackend { PersistId = "List", ItemsHasValue = true };
            backend.Items.Add(new ItemBackend { Name = "a" });
            var settings = InpcRollbackProxyCreator.Instance.Create<ListSettings>(backend);
            int saves = 0;
            // Subscribed after the proxy is made, so only the edit below is counted.
            backend.Saving += b => saves++;

            settings.Items[0].Name = "b";

            Assert.Equal("b", backend.Items[0].Name);
            Assert.Equal(1, saves);
        }

        [Fact]
        public void EditOfAnInheritedItemChangesOnlyTheOwnCopy()
        {
            var parentItems = new List<ItemBackend> { new ItemBackend { Name = "a" } };
            // The parent reports a value and ignores writes to it.
            var parent = new SettingsBindingList<ItemBackend>(parentItems, () => true, b => { }, null);
            var ownItems = new List<ItemBackend>();
            bool hasValue = false;
            // The child starts empty with no value, so list[0] comes through Parent.
            var list = new SettingsBindingList<ItemBackend>(ownItems, () => hasValue, b => hasValue = b, null) { Parent = parent };
            var item = list[0];

            item.Name = "b";

            // Editing copied the item into ownItems and set the child's flag, while the parent's
            // item stays "a".
            Assert.True(hasValue);
            Assert.Equal("a", parentItems[0].Name);
            Assert.Equal("b", Assert.Single(ownItems).Name);
            Assert.Equal("b", item.Name);
        }
    }
}
