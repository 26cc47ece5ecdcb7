/*
 * Reads a named property of an owner by reflection and reports the items of the list it holds
 * through the add and remove callbacks. The property is read again each time the owner raises
 * PropertyChanged for that name. A list that raises its own change events is followed by a
 * DelegateCollectionSubscriptionHelper. A plain list is reported only when it is read. The
 * constructor subscribes at once, so callbacks can run before it returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils
{
    /// <summary>
    /// Follows the items of a collection held in a property of an object: when the property gets a
    /// new collection, the items of the old one are reported removed and those of the new one added.
    /// Dispose only stops following; it reports nothing.
    /// </summary>
    public class CollectionPropertySubscriptionHelper<T> : IDisposable
    {
        private readonly INotifyPropertyChanged owner;
        private readonly string propertyName;
        private readonly ItemAdditionHandler<T> itemAdded;
        private readonly ItemRemovalHandler<T> itemRemoved;
        /// <summary>
        /// The list last read from the property, kept so its items can be reported removed once the
        /// property changes.
        /// </summary>
        private IList<T> collection;
        /// <summary>
        /// Null while the current list raises no change events or is null.
        /// </summary>
        private DelegateCollectionSubscriptionHelper<T> helper;

        public CollectionPropertySubscriptionHelper(INotifyPropertyChanged owner, string propertyName,
            ItemAdditionHandler<T> itemAdded, ItemRemovalHandler<T> itemRemoved)
        {
            this.owner = owner;
            this.propertyName = propertyName;
            this.itemAdded = itemAdded;
            this.itemRemoved = itemRemoved;
            owner.PropertyChanged += this.OnOwnerPropertyChanged;
            this.Subscribe();
        }

        private void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != this.propertyName)
                return;
            // Old items are reported removed before the new list's items are added, so a consumer
            // that mirrors positions never holds both lists at once.
            this.Unsubscribe();
            this.Subscribe();
        }

        private void Subscribe()
        {
            // Throws if the owner's type has no public property of that name or its value is not
            // an IList<T>; a null value is allowed and reports nothing.
            this.collection = (IList<T>)this.owner.GetType().GetProperty(this.propertyName).GetValue(this.owner);
            // The helper reports the existing items as added itself, because processExistingItems
            // defaults to true.
            if (this.collection is INotifyCollectionChanged notifier)
                this.helper = new DelegateCollectionSubscriptionHelper<T>(this.collection, notifier, this.itemAdded, this.itemRemoved);
            else if (this.collection != null)
                for (var i = 0; i < this.collection.Count; i++)
                    this.itemAdded(this.collection[i], i);
        }

        private void Unsubscribe()
        {
            this.helper?.Dispose();
            this.helper = null;
            // Removal runs from the last index down so each reported index is still valid in a
            // mirror of the old list; for three items the indices are 2, 1, 0.
            if (this.collection != null)
                for (var i = this.collection.Count - 1; i >= 0; i--)
                    this.itemRemoved(this.collection[i], i);
        }

        public void Dispose()
        {
            this.owner.PropertyChanged -= this.OnOwnerPropertyChanged;
            this.helper?.Dispose();
        }
    }
}
