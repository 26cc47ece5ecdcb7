/*
 * Exposes a SettingsBindingList<T> as a Collection<T> while also implementing
 * ISettingsBindingList<T> by forwarding every binding, sorting, search, event and save member to
 * that one inner list. The public constructor builds the inner list from the caller's items, the
 * HasValue getter and setter delegates and the owning settings object, then chains to the private
 * constructor. Because Collection<T> wraps the list it is given rather than copying it, indexer,
 * Add and Remove calls through the base class reach the same SettingsBindingList that raises the
 * forwarded events.
 */
using System.Collections.Generic;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Settings.Collection
{
    public class SettingsBindingListCollectionWrapper<T> : System.Collections.ObjectModel.Collection<T>, ISettingsBindingList<T>
        where T : class, ISettingsBindingListMember
    {
        /// <summary>
        /// Same instance that was handed to the base constructor, so base-class edits and the
        /// forwarded members always see one shared list.
        /// </summary>
        private readonly SettingsBindingList<T> items;

        public SettingsBindingListCollectionWrapper(IList<T> items, System.Func<bool> hasValueGetter,
            System.Action<bool> hasValueSetter, ISettings owner)
            : this(new SettingsBindingList<T>(items, hasValueGetter, hasValueSetter, owner))
        {
        }

        /// <summary>
        /// The chain exists so the newly built list is created once and reused for both base(items)
        /// and the field; building it twice would split edits from notifications.
        /// </summary>
        private SettingsBindingListCollectionWrapper(SettingsBindingList<T> items) : base(items)
        {
            this.items = items;
        }

        /// <summary>
        /// Returns whatever the inner list creates, typed as object to match the binding-list
        /// contract.
        /// </summary>
        public object AddNew()
        {
            return items.AddNew();
        }

        public void AddIndex(System.ComponentModel.PropertyDescriptor property)
        {
            items.AddIndex(property);
        }

        public void ApplySort(System.ComponentModel.PropertyDescriptor property,
            System.ComponentModel.ListSortDirection direction)
        {
            items.ApplySort(property, direction);
        }

        public int Find(System.ComponentModel.PropertyDescriptor property, object key)
        {
            return items.Find(property, key);
        }

        public void RemoveIndex(System.ComponentModel.PropertyDescriptor property)
        {
            items.RemoveIndex(property);
        }

        public void RemoveSort()
        {
            items.RemoveSort();
        }

        public bool AllowNew
        {
            get { return items.AllowNew; }
        }

        public bool AllowEdit
        {
            get { return items.AllowEdit; }
        }

        public bool AllowRemove
        {
            get { return items.AllowRemove; }
        }

        public bool SupportsChangeNotification
        {
            get { return items.SupportsChangeNotification; }
        }

        public bool SupportsSearching
        {
            get { return items.SupportsSearching; }
        }

        public bool SupportsSorting
        {
            get { return items.SupportsSorting; }
        }

        public bool IsSorted
        {
            get { return items.IsSorted; }
        }

        public System.ComponentModel.PropertyDescriptor SortProperty
        {
            get { return items.SortProperty; }
        }

        public System.ComponentModel.ListSortDirection SortDirection
        {
            get { return items.SortDirection; }
        }

        /// <summary>
        /// Handlers are attached directly to the inner list, so this wrapper keeps no handler list
        /// of its own and removal must pass the same delegate.
        /// </summary>
        public event System.ComponentModel.ListChangedEventHandler ListChanged
        {
            add { items.ListChanged += value; }
            remove { items.ListChanged -= value; }
        }

        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { items.CollectionChanged += value; }
            remove { items.CollectionChanged -= value; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { items.PropertyChanged += value; }
            remove { items.PropertyChanged -= value; }
        }

        public void Save()
        {
            items.Save();
        }

        /// <summary>
        /// Reads and writes go through the inner list, which was built with the hasValueGetter and
        /// hasValueSetter delegates.
        /// </summary>
        public bool HasValue
        {
            get { return items.HasValue; }
            set { items.HasValue = value; }
        }

        public ISettingsBindingList<T> Parent
        {
            get { return items.Parent; }
            set { items.Parent = value; }
        }

        public event ClassInstanceChangedHandler<T> InstanceChanged
        {
            add { items.InstanceChanged += value; }
            remove { items.InstanceChanged -= value; }
        }

        /// <summary>
        /// Index is passed through unchanged, so range checks are whatever the inner list applies.
        /// </summary>
        public T GetRawValue(int index)
        {
            return items.GetRawValue(index);
        }

        /// <summary>
        /// Reordering is done by the inner list, not by the base Collection&lt;T&gt; members.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            items.Move(oldIndex, newIndex);
        }
    }
}
