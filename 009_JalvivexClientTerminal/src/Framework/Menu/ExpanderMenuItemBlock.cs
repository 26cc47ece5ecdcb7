/*
 * Wraps a menu collection under one header item. The constructor builds a proxied MenuItemModel
 * with the given header, attaches the inner collection as its children and adds it as this block's
 * only item. A CollectionChanged subscription keeps the header visible exactly while the inner
 * collection holds at least one item, so an empty submenu stays hidden. Dispose detaches that
 * handler once, and later calls do nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.WindowMenu;

namespace Jalvivex.ClientTerminal.Framework.Menu
{
    public class ExpanderMenuItemBlock : MenuItemBlock, IDisposable
    {
        private readonly MenuItemModel _expander;
        private readonly ObservableCollection<MenuItemModel> _innerCollection;

        private bool _disposedValue;

        public ExpanderMenuItemBlock(string header, ObservableCollection<MenuItemModel> innerCollection)
        {
            _innerCollection = innerCollection;
            _innerCollection.CollectionChanged += OnUpperCollectionChanged;

            _expander = AutoNotifyPropertyChangedProxyCreator.Instance.Create<MenuItemModel>();
            _expander.Header = header;
            _expander.AttachCollection(innerCollection);

            // The initial state is set here because the handler only fires on later changes; an
            // empty collection therefore starts hidden.
            UpdateSeparatorVisibility();
            ItemCollection.Add(_expander);
        }

        private void OnUpperCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSeparatorVisibility();
        }

        private void UpdateSeparatorVisibility()
        {
            _expander.IsVisible = _innerCollection.Count > 0;
        }

        public void Dispose()
        {
            if (!_disposedValue)
            {
                _innerCollection.CollectionChanged -= OnUpperCollectionChanged;

                _disposedValue = true;
            }
        }
    }
}
