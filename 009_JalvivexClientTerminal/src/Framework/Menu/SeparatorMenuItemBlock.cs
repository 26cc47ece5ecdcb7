/*
 * Supplies a single separator item that shows only while the collection above it has items. The
 * constructor creates a proxied MenuItemModel marked as a separator, subscribes to the upper
 * collection's CollectionChanged and adds the separator to ItemCollection. Every change to the
 * upper collection recomputes visibility, so the separator never sits under an empty group.
 * Dispose removes the subscription once, and repeated calls do nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.ClientTerminal.Part.WindowMenu;
using Castle.Windsor;

namespace Jalvivex.ClientTerminal.Framework.Menu
{
    public class SeparatorMenuItemBlock : MenuItemBlock, IDisposable
    {
        private readonly MenuItemModel separator;
        private readonly ObservableCollection<MenuItemModel> upperCollection;

        private bool _disposedValue;

        public SeparatorMenuItemBlock(ObservableCollection<MenuItemModel> upperCollection)
        {
            this.upperCollection = upperCollection;
            upperCollection.CollectionChanged += OnUpperCollectionChanged;

            separator = AutoNotifyPropertyChangedProxyCreator.Instance.Create<MenuItemModel>();
            separator.IsSeparator = true;

            UpdateSeparatorVisibility();
            ItemCollection.Add(separator);
        }

        private void OnUpperCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSeparatorVisibility();
        }

        private void UpdateSeparatorVisibility()
        {
            // For example, clearing the upper collection to zero items hides the separator, and
            // adding one item shows it again.
            separator.IsVisible = upperCollection.Count > 0;
        }

        public void Dispose()
        {
            if (!_disposedValue)
            {
                upperCollection.CollectionChanged -= OnUpperCollectionChanged;

                _disposedValue = true;
            }
        }
    }
}
