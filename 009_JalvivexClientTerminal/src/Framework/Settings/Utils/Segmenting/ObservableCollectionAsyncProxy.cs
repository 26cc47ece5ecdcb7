/*
 * Copies the source when constructed, then subscribes to its changes. Each change event is queued
 * to the dispatcher without waiting and later replayed on SyncedCollection from the event's own
 * items and indices. Only a Reset reads the source again, on the raising thread. Between an event
 * and its replay, SyncedCollection lags behind the source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.Common.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting
{
    /// <summary>
    /// Keeps SyncedCollection, a copy of the source for the UI, in step with the source: each
    /// change of the source is replayed on the dispatcher thread, in order.
    /// </summary>
    public class ObservableCollectionAsyncProxy<T> : IDisposable
    {
        private readonly IList<T> source;
        private readonly INotifyCollectionChanged notifier;
        private readonly IDispatcherProvider dispatcher;
        /// <summary>
        /// Written only by Replay after construction, which runs through the dispatcher.
        /// </summary>
        private readonly ObservableCollection<T> syncedCollection;

        public ObservableCollectionAsyncProxy(ObservableCollection<T> source, IDispatcherProvider dispatcher)
            : this(source, source, dispatcher)
        {
        }

        public ObservableCollectionAsyncProxy(IList<T> source, INotifyCollectionChanged notifier, IDispatcherProvider dispatcher)
        {
            this.source = source;
            this.notifier = notifier;
            this.dispatcher = dispatcher;
            // The initial copy is made before subscribing, so the first replayed event applies to
            // this copy.
            syncedCollection = new ObservableCollection<T>(Snapshot());
            notifier.CollectionChanged += OnSourceCollectionChanged;
        }

        public ObservableCollection<T> SyncedCollection
        {
            get { return syncedCollection; }
        }

        public void Dispose()
        {
            notifier.CollectionChanged -= OnSourceCollectionChanged;
        }

        private List<T> Snapshot()
        {
            // Locking the list itself guards the copy only against writers that lock the same
            // list.
            lock (source)
                return new List<T>(source);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A reset carries no items, so the source is read now, as it is at the reset.
            var items = e.Action == NotifyCollectionChangedAction.Reset ? Snapshot() : null;
            // Asynchronous, so the raising thread does not wait for the UI; the event args are
            // held and read later on the dispatcher.
            dispatcher.RunOnDispatcher(new Action(() => Replay(e, items)), AsyncInvocationType.Asynchronous);
        }

        private void Replay(NotifyCollectionChangedEventArgs e, List<T> items)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        syncedCollection.Insert(e.NewStartingIndex < 0 ? syncedCollection.Count : e.NewStartingIndex + i, (T)e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (T item in e.OldItems)
                        if (e.OldStartingIndex < 0)
                            syncedCollection.Remove(item);
                        else
                            syncedCollection.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        syncedCollection[e.NewStartingIndex + i] = (T)e.NewItems[i];
                    break;
                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        syncedCollection.Move(e.OldStartingIndex + i, e.NewStartingIndex + i);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    syncedCollection.Clear();
                    // Uses the snapshot taken when the event was raised, not the source as it is
                    // at replay.
                    foreach (var item in items)
                        syncedCollection.Add(item);
                    break;
            }
        }
    }
}
