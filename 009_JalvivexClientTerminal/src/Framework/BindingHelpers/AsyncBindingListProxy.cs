/*
 * Lets UI code bind to an IBindingList whose changes may happen on any thread. Change
 * notifications from the source always reach this proxy's ListChanged subscribers on the WPF
 * dispatcher's thread. The constructor subscribes OnListChanged to the source. When a change is
 * raised off the UI thread, the handler calls itself again through the dispatcher and waits for
 * it. Every IBindingList and IList member forwards to the source, while the Collection<T> base
 * wraps the item list handed to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Framework.BindingHelpers {
	
	public class AsyncBindingListProxy<T> : Collection<T>, IBindingList {
		/// <summary>
		/// Longest time, in seconds, that the thread raising a change waits for the dispatcher to
		/// start the forwarded call.
		/// </summary>
		public const double ListChangeEventTimeOut = 5.0;
		private readonly Dispatcher wpfDispatcher;
		private readonly IBindingList bindingSource;

		/// <summary>
		/// The BindingList&lt;T&gt; serves both as the typed list behind the Collection&lt;T&gt;
		/// base and as the source of change events.
		/// </summary>
		public AsyncBindingListProxy(Dispatcher uiThreadDispatcher, BindingList<T> bindingSource)
			: base(bindingSource) {
			wpfDispatcher = uiThreadDispatcher;
			this.bindingSource = bindingSource;
			bindingSource.ListChanged += OnListChanged;
		}
		
		/// <summary>
		/// Lets a subclass supply the event source and the typed item list as separate objects.
		/// </summary>
		protected AsyncBindingListProxy(Dispatcher uiThreadDispatcher, IBindingList bindingSource, IList<T> items)
			: base(items) {
			wpfDispatcher = uiThreadDispatcher;
			this.bindingSource = bindingSource;
			bindingSource.ListChanged += OnListChanged;
		}

		private bool CheckAccess() {
			return wpfDispatcher.CheckAccess();
		}

		/// <summary>
		/// If the dispatcher's thread has ended, the call is dropped instead of waiting on a thread
		/// that will never run it.
		/// </summary>
		private void Invoke(Delegate method, double timeoutInSeconds, params object[] args) {
			if (!wpfDispatcher.Thread.IsAlive) {
				return;
			}
			wpfDispatcher.Invoke(method, TimeSpan.FromSeconds(timeoutInSeconds), args);
		}

		/// <summary>
		/// Nothing is done when there are no subscribers. Off the UI thread, the handler re-enters
		/// itself through Invoke, so the second call passes CheckAccess and raises the event with
		/// this proxy as sender. The source's thread blocks until the handlers run or the timeout
		/// passes.
		/// </summary>
		private void OnListChanged(object sender, ListChangedEventArgs e) {
			if (ListChanged != null) {
				if (!CheckAccess()) {
					Invoke(new ListChangedEventHandler(OnListChanged),
						   ListChangeEventTimeOut,
						   sender, e);
				} else {
					ListChanged(this, e);
				}
			}
		}

		/// <summary>
		/// The members below act on the source, so any change they make comes back through
		/// OnListChanged.
		/// </summary>
		public object AddNew() {
			return bindingSource.AddNew();
		}

		public void AddIndex(PropertyDescriptor property) {
			bindingSource.AddIndex(property);
		}

		public void ApplySort(PropertyDescriptor property, ListSortDirection direction) {
			bindingSource.ApplySort(property, direction);
		}

		public int Find(PropertyDescriptor property, object key) {
			return bindingSource.Find(property, key);
		}

		public void RemoveIndex(PropertyDescriptor property) {
			bindingSource.RemoveIndex(property);
		}

		public void RemoveSort() {
			bindingSource.RemoveSort();
		}

		public bool AllowNew {
			get { return bindingSource.AllowNew; }
		}

		public bool AllowEdit {
			get { return bindingSource.AllowEdit; }
		}

		public bool AllowRemove {
			get { return bindingSource.AllowRemove; }
		}

		public bool SupportsChangeNotification {
			get { return bindingSource.SupportsChangeNotification; }
		}

		public bool SupportsSearching {
			get { return bindingSource.SupportsSearching; }
		}

		public bool SupportsSorting {
			get { return bindingSource.SupportsSorting; }
		}

		public bool IsSorted {
			get { return bindingSource.IsSorted; }
		}

		public PropertyDescriptor SortProperty {
			get { return bindingSource.SortProperty; }
		}

		public ListSortDirection SortDirection {
			get { return bindingSource.SortDirection; }
		}

		public event ListChangedEventHandler ListChanged;

		public void CopyTo(Array array, int index) {
			bindingSource.CopyTo(array, index);
		}

		public object SyncRoot {
			get { return bindingSource.SyncRoot; }
		}

		public bool IsSynchronized {
			get { return bindingSource.IsSynchronized; }
		}

		public int Add(object value) {
			return bindingSource.Add(value);
		}

		public bool Contains(object value) {
			return bindingSource.Contains(value);
		}

		public int IndexOf(object value) {
			return bindingSource.IndexOf(value);
		}

		public void Insert(int index, object value) {
			bindingSource.Insert(index, value);
		}

		public void Remove(object value) {
			bindingSource.Remove(value);
		}

		public bool IsReadOnly {
			get { return bindingSource.IsReadOnly; }
		}

		public bool IsFixedSize {
			get { return bindingSource.IsFixedSize; }
		}
	}
}
