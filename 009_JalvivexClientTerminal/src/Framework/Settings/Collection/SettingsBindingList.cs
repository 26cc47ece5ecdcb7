/*
 * Adapts a backend's raw item list into a bindable settings list that can inherit from a parent
 * list. Collection<T> stores its items through the nested View, which on reading resolves an index
 * to a raw item (this list's, or the parent chain's while inheriting) and wraps it in a cached
 * proxy, and on writing first makes the list own its items, then stores the raw item behind any
 * proxy. The Collection<T> overrides come after View's work to hook item PropertyChanged, raise
 * ListChanged and CollectionChanged, and save. The proxies map is shared by all of these, so one
 * raw item always gets the same proxy back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Castle.DynamicProxy;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Framework.Settings.Collection
{
    /// <summary>
    /// Settings list over a backend's item list. Without a value of its own (HasValue false) it
    /// shows its Parent's items; the first change copies them in as clones, points the item
    /// proxies already handed out at the clones (InstanceChanged) and sets HasValue. Items are
    /// handed out as proxies, so an edit through one lands on the list's own copy. Every change
    /// saves the owning settings.
    /// </summary>
    public class SettingsBindingList<T> : Collection<T>, ISettingsBindingList<T> where T : class, ISettingsBindingListMember
    {
        /// <summary>
        /// The backend's own storage; it holds raw items, never proxies. While HasValue is false it
        /// is kept empty once it has been cleared.
        /// </summary>
        private readonly IList<T> items;
        /// <summary>
        /// HasValue is stored in the backend through these two delegates, not in this object.
        /// </summary>
        private readonly Func<bool> hasValueGetter;
        private readonly Action<bool> hasValueSetter;
        private readonly ISettings owner;
        /// <summary>
        /// Keyed by identity, not Equals, so two items that compare equal still keep separate
        /// proxies.
        /// </summary>
        private readonly Dictionary<T, T> proxies = new Dictionary<T, T>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Equals too goes through the item proxies' interceptor, which compares the items they point at.
        /// </summary>
        private static readonly ProxyGenerationOptions ProxyOptions = new ProxyGenerationOptions(new EqualsInterceptingHook());
        /// <summary>
        /// Changed only through the Parent setter, which moves the ListChanged subscription.
        /// </summary>
        private ISettingsBindingList<T> parent;

        public SettingsBindingList(IList<T> items, Func<bool> hasValueGetter, Action<bool> hasValueSetter, ISettings owner)
            : this(new View(), items, hasValueGetter, hasValueSetter, owner)
        {
        }

        private SettingsBindingList(View view, IList<T> items, Func<bool> hasValueGetter, Action<bool> hasValueSetter, ISettings owner)
            : base(view)
        {
            // View is built before the base constructor runs, since Collection<T> needs its list
            // then, and is linked back here at once.
            view.List = this;
            this.items = items;
            this.hasValueGetter = hasValueGetter;
            this.hasValueSetter = hasValueSetter;
            this.owner = owner;
            // Items already in the backend are hooked so their edits reach ListChanged even before
            // any change through this list.
            foreach (var item in items)
                Hook(item);
        }

        public event ListChangedEventHandler ListChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event ClassInstanceChangedHandler<T> InstanceChanged;

        /// <summary>
        /// True only with a parent and no own value; a list without a parent reads its own items
        /// even when HasValue is false.
        /// </summary>
        private bool Inherits => parent != null && !HasValue;

        public bool HasValue
        {
            get { return hasValueGetter(); }
            set
            {
                // Setting the current value again does nothing and saves nothing.
                if (value == HasValue)
                    return;
                if (value)
                {
                    EnsureOwnValue();
                    return;
                }
                // Back to the parent's items (none without a parent).
                foreach (var item in items)
                    Unhook(item);
                items.Clear();
                SetHasValue(false);
                // Raises Reset and saves, after which Count and the indexer follow the parent
                // again.
                OnChanged(new ListChangedEventArgs(ListChangedType.Reset, -1), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public ISettingsBindingList<T> Parent
        {
            get { return parent; }
            set
            {
                if (parent != null)
                    parent.ListChanged -= OnParentListChanged;
                parent = value;
                if (parent != null)
                    parent.ListChanged += OnParentListChanged;
                // Views of an inheriting list are refreshed with a Reset. With a null parent,
                // OnParentListChanged gets a null sender and still raises it.
                if (!HasValue)
                    OnParentListChanged(parent, new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        public T GetRawValue(int index)
        {
            // Recurses through the chain: if the parent inherits too, the grandparent's item is
            // returned.
            return Inherits ? parent.GetRawValue(index) : items[index];
        }

        /// <summary>
        /// The item a proxy handed out by a list points at; any other value comes back as it is.
        /// </summary>
        public static T UnboxRawValue(T value)
        {
            // Only a proxy made by ProxyFor carries an InstancePointingInterceptor; plain items
            // and foreign proxies give null here.
            var interceptor = (value as IProxyTargetAccessor)?.GetInterceptors().OfType<InstancePointingInterceptor<T>>().FirstOrDefault();
            return interceptor != null ? interceptor.Target : value;
        }

        /// <summary>
        /// Called by an item proxy before a setter runs, so that the setter changes the list's own copy.
        /// </summary>
        public void SignalCollectionChange()
        {
            EnsureOwnValue();
        }

        public void Move(int oldIndex, int newIndex)
        {
            EnsureOwnValue();
            // Example: items a, b, c with Move(0, 2) remove a to give b, c and insert it at 2 to
            // give b, c, a.
            var item = items[oldIndex];
            items.RemoveAt(oldIndex);
            items.Insert(newIndex, item);
            OnChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex),
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, ProxyFor(item), newIndex, oldIndex));
        }

        public void Save()
        {
            owner?.Save();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            // base.InsertItem has already gone through View.Insert, which made the list own its
            // items and stored the raw item, so the raw item at index is what gets hooked.
            Hook(items[index]);
            OnChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index),
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this[index], index));
        }

        protected override void RemoveItem(int index)
        {
            // The list owns its items before the old one is read, so the clone is unhooked rather
            // than the parent's item.
            EnsureOwnValue();
            var item = items[index];
            base.RemoveItem(index);
            Unhook(item);
            OnChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index),
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, ProxyFor(item), index));
        }

        protected override void SetItem(int index, T item)
        {
            // As in RemoveItem, the item replaced is the list's own copy; the event carries the
            // new item's proxy and the old one's.
            EnsureOwnValue();
            var oldItem = items[index];
            base.SetItem(index, item);
            Unhook(oldItem);
            Hook(items[index]);
            OnChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index),
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, this[index], ProxyFor(oldItem), index));
        }

        protected override void ClearItems()
        {
            // While inheriting, the parent's items are first copied in and then all removed, so
            // the list ends with an own, empty value instead of falling back to the parent.
            EnsureOwnValue();
            foreach (var item in items)
                Unhook(item);
            base.ClearItems();
            OnChanged(new ListChangedEventArgs(ListChangedType.Reset, -1), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Copies the parent's items in as clones the first time this list changes.
        /// </summary>
        private void EnsureOwnValue()
        {
            if (HasValue)
                return;
            if (parent != null)
            {
                // Items left in storage while HasValue was false, such as those hooked by the
                // constructor, are dropped before the copy.
                foreach (var item in items)
                    Unhook(item);
                items.Clear();
                for (int i = 0; i < ((ICollection<T>)parent).Count; i++)
                {
                    var raw = parent.GetRawValue(i);
                    var args = new InstanceChangedEventArgs<T>(raw, (T)raw.Clone());
                    // Handlers get the parent's item and its clone before the clone is stored.
                    InstanceChanged?.Invoke(this, args);
                    items.Add(args.NewInstance);
                    Hook(args.NewInstance);
                    // A proxy already handed out for the parent's item is re-keyed to the clone,
                    // so ProxyFor returns that same proxy for the copy.
                    if (proxies.Remove(raw, out var proxy))
                        proxies[args.NewInstance] = proxy;
                }
            }
            // HasValue is set before the Reset, so handlers see Count and items from this list's
            // storage.
            SetHasValue(true);
            // Views re-read the items, so that their handlers reach the copies.
            OnChanged(new ListChangedEventArgs(ListChangedType.Reset, -1), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void SetHasValue(bool value)
        {
            hasValueSetter(value);
            // Raised on every store, including when EnsureOwnValue runs on a list without a
            // parent.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasValue)));
        }

        private T ProxyFor(T item)
        {
            if (item == null)
                return null;
            // Made once per raw item and cached; each proxy keeps this list and its target item.
            if (!proxies.TryGetValue(item, out var proxy))
                proxies[item] = proxy = (T)AutoNotifyUtils.PersistentProxyGenerator.CreateClassProxyWithTarget(typeof(T), item, ProxyOptions,
                    new InstancePointingInterceptor<T>(this, item));
            return proxy;
        }

        private void Hook(T item)
        {
            if (item != null)
                item.PropertyChanged += OnItemPropertyChanged;
        }

        private void Unhook(T item)
        {
            if (item != null)
                item.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender's index is looked up in this list's storage. A null property name gives a
            // null descriptor, meaning every property may have changed. CollectionChanged is not
            // raised for item edits.
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemChanged, items.IndexOf((T)sender), e.PropertyName == null ? null : TypeDescriptor.GetProperties(sender)[e.PropertyName]));
            Save();
        }

        private void OnParentListChanged(object sender, ListChangedEventArgs e)
        {
            // The parent's changes pass on only while inheriting; the null-sender case is the
            // Reset from the Parent setter.
            if (!Inherits && sender != null)
                return;
            ListChanged?.Invoke(this, e);
            // The parent's collection details are not known here, so every structural change
            // becomes a Reset; item edits reach only ListChanged. Nothing is saved for parent
            // changes.
            if (e.ListChangedType != ListChangedType.ItemChanged)
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnChanged(ListChangedEventArgs listChange, NotifyCollectionChangedEventArgs collectionChange)
        {
            ListChanged?.Invoke(this, listChange);
            CollectionChanged?.Invoke(this, collectionChange);
            // Each structural change saves the owner right after both events.
            Save();
        }

        #region IBindingList

        public object AddNew()
        {
            // Activator.CreateInstance<T> throws if T has no public parameterless constructor. The
            // new item goes through Add, so an inheriting list copies the parent's items first.
            Add(Activator.CreateInstance<T>());
            // Returns the proxy of the new item, not the raw instance.
            return this[Count - 1];
        }

        public bool AllowNew => true;
        public bool AllowEdit => true;
        public bool AllowRemove => true;
        public bool SupportsChangeNotification => true;
        public bool SupportsSearching => false;
        public bool SupportsSorting => false;
        public bool IsSorted => false;
        public PropertyDescriptor SortProperty => null;
        public ListSortDirection SortDirection => ListSortDirection.Ascending;

        /// <summary>
        /// SupportsSearching is false, so index requests are ignored.
        /// </summary>
        public void AddIndex(PropertyDescriptor property)
        {
        }

        public void RemoveIndex(PropertyDescriptor property)
        {
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        public int Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        public void RemoveSort()
        {
            throw new NotSupportedException();
        }

        #endregion

        private class EqualsInterceptingHook : AllMethodsHook
        {
            public override bool ShouldInterceptMethod(Type type, System.Reflection.MethodInfo methodInfo)
            {
                // Adds any method named Equals to those AllMethodsHook already lets through.
                return methodInfo.Name == nameof(Equals) || base.ShouldInterceptMethod(type, methodInfo);
            }
        }

        /// <summary>
        /// The items as Collection&lt;T&gt; sees them: proxies of the current items on reading,
        /// the list's own items (copied in first) on writing.
        /// </summary>
        private class View : IList<T>
        {
            public SettingsBindingList<T> List;

            public T this[int index]
            {
                // Reads always return a proxy, never the raw item, whether the item is this list's
                // or the parent's.
                get { return List.ProxyFor(List.GetRawValue(index)); }
                // Unboxed, so storage never holds a proxy even when one is assigned back.
                set { List.EnsureOwnValue(); List.items[index] = UnboxRawValue(value); }
            }

            /// <summary>
            /// While inheriting, the parent's count, which also follows its own parent when it
            /// inherits.
            /// </summary>
            public int Count => List.Inherits ? ((ICollection<T>)List.parent).Count : List.items.Count;
            public bool IsReadOnly => false;

            public int IndexOf(T item)
            {
                // Compared by reference after unboxing, so an item and its proxy are both found at
                // the same index.
                var raw = UnboxRawValue(item);
                for (int i = 0; i < Count; i++)
                    if (ReferenceEquals(List.GetRawValue(i), raw))
                        return i;
                return -1;
            }

            public void Insert(int index, T item)
            {
                List.EnsureOwnValue();
                // EnsureOwnValue keeps Count unchanged, so the index still refers to the same
                // position.
                List.items.Insert(index, UnboxRawValue(item));
            }

            public void RemoveAt(int index)
            {
                List.EnsureOwnValue();
                List.items.RemoveAt(index);
            }

            public void Add(T item) => Insert(Count, item);
            public void Clear() { List.EnsureOwnValue(); List.items.Clear(); }
            public bool Contains(T item) => IndexOf(item) >= 0;
            /// <summary>
            /// Copies proxies, as the indexer gives them.
            /// </summary>
            public void CopyTo(T[] array, int arrayIndex) { for (int i = 0; i < Count; i++) array[arrayIndex + i] = this[i]; }

            public bool Remove(T item)
            {
                int index = IndexOf(item);
                if (index >= 0)
                    RemoveAt(index);
                return index >= 0;
            }

            public IEnumerator<T> GetEnumerator()
            {
                // Count is re-read on every step, so a change during enumeration changes how many
                // items come back.
                for (int i = 0; i < Count; i++)
                    yield return this[i];
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
