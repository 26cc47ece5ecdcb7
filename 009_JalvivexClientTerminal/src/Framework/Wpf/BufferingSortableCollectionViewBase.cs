/*
 * Two base classes for sortable WPF collection views that move items when their properties change.
 * HintedSortableCollectionViewBase takes a set of extra property names, the update hints, which
 * count as affecting an item's position on top of the base rule, and it changes the checkRemoved
 * flag for them. BufferingSortableCollectionViewBase does not reposition at once: it collects item
 * property changes over a fixed time window through Rx Buffer, keeps only those that affect
 * position, and repositions each changed item once on the dispatcher thread. The Rx subscription
 * is released by Dispose.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Jalvivex.ClientTerminal.Framework.BindingHelpers;
using Jalvivex.Common.Utils;
using NLog;

#endregion

namespace Jalvivex.ClientTerminal.Framework.Wpf {
    public class
        BufferingSortableCollectionViewBase<T> : HintedSortableCollectionViewBase<T>
        where T : INotifyPropertyChanged {
        public const int SortingBufferConst = 1000;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IDisposable subscriptionHandle;

        protected BufferingSortableCollectionViewBase(WpfThreadSafeCollectionProxy<T> list, TimeSpan bufferTime,
            params string[] updateHints)
            : this(list, list, list, bufferTime, updateHints) {}

        protected BufferingSortableCollectionViewBase(ObservableCollection<T> list, TimeSpan bufferTime,
            params string[] updateHints)
            : this(list, list, list, bufferTime, updateHints) {}

        // non-thread-safe
        protected BufferingSortableCollectionViewBase(ReadOnlyObservableCollection<T> list, TimeSpan bufferTime,
            params string[] updateHints)
            : this(list, list, list, bufferTime, updateHints) {}

        protected BufferingSortableCollectionViewBase(Collection<T> collection, INotifyCollectionChanged notifier,
            TimeSpan bufferTime, params string[] updateHints)
            : this(collection, collection, notifier, bufferTime, updateHints) {}

        // non-thread-safe
        protected BufferingSortableCollectionViewBase(IList<T> typedCollection, IList untypedCollection,
            INotifyCollectionChanged notifier, TimeSpan bufferTime, params string[] updateHints)
            : base(typedCollection, untypedCollection, notifier, updateHints) {
            // Rx attaches its handler to the private ItemPropertyChanged event, so every change
            // raised through RaiseItemPropertyChanged enters the buffer.
            var observable = Observable.FromEventPattern<PropertyChangedEventArgs>(h => ItemPropertyChanged += h,
                h => ItemPropertyChanged -= h);
            // Buffer(TimeSpan) emits a list at the end of each window, even an empty one, on a
            // scheduler thread rather than the UI thread.
            subscriptionHandle = observable.Buffer(bufferTime).Subscribe(HandleEventBuffer);
        }

        /// <summary>
        /// Base handling is not called, so property changes reach positioning only through the
        /// buffer.
        /// </summary>
        protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseItemPropertyChanged(sender, e);
        }

        private event EventHandler<PropertyChangedEventArgs> ItemPropertyChanged;

        protected virtual void RaiseItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
            EventUtil.Raise(ItemPropertyChanged, sender, e);
        }

        private void HandleEventBuffer(IList<EventPattern<PropertyChangedEventArgs>> buffer) {
            // Changes to properties that don't affect position are dropped before any dispatcher
            // work is done.
            buffer = buffer.Where(e => AffectsPosition(e.EventArgs.PropertyName)).ToList();
            if (buffer.Count == 0) {
                return;
            }
            // Invoke is synchronous, so the scheduler thread waits for the UI thread. Logging
            // inside the lambda keeps a positioning failure from escaping into the Rx callback.
            Dispatcher.Invoke(() => {
                try {
                    UpdateItemPositions(buffer);
                }
                catch (Exception e) {
                    logger.Error(e);
                }
            });
        }

        private void UpdateItemPositions(IList<EventPattern<PropertyChangedEventArgs>> buffer) {
            // Deduplication is by item: if item A changes Price and then Size in one window, it is
            // repositioned once, with "Price".
            HashSet<object> updated = new HashSet<object>();
            foreach (var record in buffer) {
                var item = record.Sender;
                if (updated.Contains(item)) continue;
                UpdateItemPosition(item, record.EventArgs.PropertyName);
                updated.Add(item);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public override void Dispose() {
            // The subscription is disposed first, so no later batch reaches the view after the
            // base has been disposed.
            subscriptionHandle.Dispose();
            base.Dispose();
        }
    }

    public abstract class HintedSortableCollectionViewBase<T> : SortableCollectionViewBase<T>
        where T : INotifyPropertyChanged {
        private readonly HashSet<string> updateHints;

        protected HintedSortableCollectionViewBase(WpfThreadSafeCollectionProxy<T> list, params string[] updateHints)
            : this(list, list, list, updateHints) {}

        protected HintedSortableCollectionViewBase(ObservableCollection<T> list, params string[] updateHints)
            : this(list, list, list, updateHints) {}

        // non-thread-safe
        protected HintedSortableCollectionViewBase(ReadOnlyObservableCollection<T> list, params string[] updateHints)
            : this(list, list, list, updateHints) {}

        protected HintedSortableCollectionViewBase(Collection<T> collection, INotifyCollectionChanged notifier,
            params string[] updateHints)
            : this(collection, collection, notifier, updateHints) {}

        // non-thread-safe
        protected HintedSortableCollectionViewBase(IList<T> typedCollection, IList untypedCollection,
            INotifyCollectionChanged notifier, params string[] updateHints)
            : base(typedCollection, untypedCollection, notifier) {
            // Duplicate hints collapse in the set, and lookups are by exact, case-sensitive
            // property name.
            this.updateHints = new HashSet<string>(updateHints);
        }

        protected override bool AffectsPosition(string propertyName) {
            // A property affects position if it is hinted or if the base rule says so.
            return updateHints.Contains(propertyName) || base.AffectsPosition(propertyName);
        }

        protected override void UpdateItemPosition(object item, string propertyName, bool checkRemoved = true) {
            // A change to a hinted property always reaches the base with checkRemoved false, even
            // when the caller passed true.
            if (checkRemoved && updateHints.Contains(propertyName)) {
                checkRemoved = false;
            }
            base.UpdateItemPosition(item, propertyName, checkRemoved);
        }
    }
}
