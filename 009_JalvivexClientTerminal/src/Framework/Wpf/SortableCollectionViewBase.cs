using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.BindingHelpers;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    /// <summary>
    /// Subclasses provide ListCollectionView-style features for any IList of items. Such features include sorting and filtering.
    /// Safely works with ObservableCollection and WpfThreadSafeCollectionProxy collections.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public abstract class SortableCollectionViewBase<T> : ListCollectionView, IDisposable
        where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Typed view of the same source list; Dispose walks it to detach the per-item handlers.
        /// </summary>
        private readonly IList<T> items;
        /// <summary>
        /// Attaches and detaches OnItemPropertyChanged as items enter and leave the source, so each
        /// tracked item holds exactly one handler.
        /// </summary>
        private readonly DelegateCollectionSubscriptionHelper<T> subscriptionHelper;

        /// <summary>
        /// Constructor. Subclasses call this version if the source collection is wrapped by WpfThreadSafeCollectionProxy.
        /// </summary>
        /// <param name="list">Source collection.</param>
        protected SortableCollectionViewBase(WpfThreadSafeCollectionProxy<T> list)
            : this(list, list)
        { }

        /// <summary>
        /// Constructor. Subclasses call this version if the source collection is an ObservableCollection.
        /// </summary>
        /// <param name="list">Source collection.</param>
        protected SortableCollectionViewBase(ObservableCollection<T> list)
            : this(list, list)
        { }

        /// <summary>
        /// Constructor. Subclasses call this version if the source collection is a ReadOnlyObservableCollection.
        /// </summary>
        /// <param name="list">Source collection.</param>
        protected SortableCollectionViewBase(ReadOnlyObservableCollection<T> list)
            : this(list, list, list)
        { }

        /// <summary>
        /// Constructor for a collection that is both a Collection and an INotifyCollectionChanged.
        /// </summary>
        /// <param name="collection">The source collection.</param>
        /// <param name="notifier">The source collection seen as an INotifyCollectionChanged instance.</param>
        protected SortableCollectionViewBase(Collection<T> collection, INotifyCollectionChanged notifier)
            : this(collection, collection, notifier)
        { }

        /// <summary>
        /// Generic constructor that requires separate references for the source IList (as a typed IList and an IList), and INotifyCollectionChanged.
        /// </summary>
        /// <param name="typedCollection">Source collection (as a typed IList).</param>
        /// <param name="untypedCollection">Source collection (as IList).</param>
        /// <param name="notifier">Source collection (as an INotifyCollectionChanged)</param>
        protected SortableCollectionViewBase(IList<T> typedCollection, IList untypedCollection, INotifyCollectionChanged notifier)
            : base(untypedCollection)
        {
            // The base class only receives the untyped list, so the typed reference is kept here
            // for the subscription helper and for Dispose.
            items = typedCollection;

            // The helper is created after the base constructor, so the view's own sort and filter
            // setup never sees these handlers; items added later are hooked through the notifier.
            subscriptionHelper = new DelegateCollectionSubscriptionHelper<T>(
                typedCollection,
                notifier,
                itemAdded: delegate(T item, int index) { item.PropertyChanged += OnItemPropertyChanged; },
                itemRemoved: delegate(T item, int index) { item.PropertyChanged -= OnItemPropertyChanged; }
                );
        }

        /// <summary>
        /// Called when any item's PropertyChanged event occurs.
        /// This handler checks whether the propertyName affects this view and updates item placement accordingly.
        /// </summary>
        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to properties that are not sort keys leave the order unchanged, so they skip
            // the edit cycle entirely.
            if (AffectsPosition(e.PropertyName)) // Only very specific property names affect item placement in the view
            {
                // Item events may come from any thread, so the reposition is queued on the view's
                // dispatcher; by the time it runs the item may already have been removed from the
                // view.
                Dispatcher.BeginInvoke(new Action(() => UpdateItemPosition(sender, e.PropertyName)));
            }
        }

        /// <summary>
        /// Updates or moves the item depending on changed property name.
        /// </summary>
        /// <param name="item">Item that had a PropertyChanged event.</param>
        /// <param name="propertyName">Changed property name.</param>
        /// <param name="checkRemoved">False if the removed items check can be skipped as an optimisation.</param>
        protected virtual void UpdateItemPosition(object item, string propertyName, bool checkRemoved = true)
        {
            // Guards against the queued update arriving after the item left the collection, since
            // EditItem on an item that is not in the view would fail.
            if (checkRemoved && !Contains(item)) return;

            // An EditItem/CommitEdit pair makes ListCollectionView re-evaluate this single item
            // against the sort and filter, which is cheaper than a full Refresh.
            EditItem(item);
            CommitEdit();
        }

        /// <summary>
        /// Tells whether the given property name can affect the sorted positions of items.
        /// </summary>
        /// <param name="propertyName">Name of the changed property of an item in the source collection.</param>
        /// <returns>True if the property can affect item position.</returns>
        protected virtual bool AffectsPosition(string propertyName)
        {
            // Only the sort keys are checked, so a change to a property that only a filter reads
            // does not move or hide the item.
            return SortDescriptions.Any(desc => desc.PropertyName == propertyName);
        }

        /// <summary>
        /// Unsubscribes from events created by this view.
        /// </summary>
        public virtual void Dispose()
        {
            // Disposed first so that no new items get hooked while the existing ones are being
            // detached.
            subscriptionHelper.Dispose();

            // Removing a handler that is not attached does nothing, so items the helper already
            // released are harmless here.
            for (int i = 0; i < items.Count; i++)
                items[i].PropertyChanged -= OnItemPropertyChanged;
        }
    }
}
