/*
 * A BindingList<T> that sorts by a property descriptor and keeps earlier sort properties as
 * tie-breakers. ApplySortCore pushes the previous property onto a bounded history stack.
 * ApplySorting then stable-sorts the inner List<T> with Compare and raises Reset. Compare checks
 * the current property first, then the history from newest to oldest. While the list is sorted,
 * OnListChanged moves an added item, or an item whose sort property changed, to its binary-search
 * position. The file also holds StartThis extensions that start a task and return it for chaining.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Framework {
	
	public class SortableBindingList<T> : BindingList<T>, IComparer<T> where T : class {

		private struct PropertyAndDirection {
			private readonly PropertyDescriptor property;
			private readonly ListSortDirection direction;
			public PropertyAndDirection(PropertyDescriptor property, ListSortDirection direction) {
				this.property = property;
				this.direction = direction;
			}
			public PropertyDescriptor Property { get { return property; } }
			public ListSortDirection Direction { get { return direction; } }
		}

		/// <summary>
		/// Stack enumeration starts at the top, so the most recent earlier sort is the first
		/// tie-breaker Compare tries.
		/// </summary>
		private readonly Stack<PropertyAndDirection> history = new Stack<PropertyAndDirection>();
		private bool isSorted;
		private ListSortDirection sortDirection;
		private PropertyDescriptor sortProperty;
		
		protected override bool SupportsSortingCore { get { return true; } }
		
		protected override bool IsSortedCore { get { return isSorted; } }
		
		protected override ListSortDirection SortDirectionCore { get { return sortDirection; } }
		
		protected override PropertyDescriptor SortPropertyCore { get { return sortProperty; } }

		/// <summary>
		/// Defaults to 0, which keeps no history: after the push the count is 1 &gt; 0, the rebuild
		/// loop starts at -1, and the stack ends up empty.
		/// </summary>
		public int SortHistoryDepth { get; set; }

		protected override void RemoveSortCore() {
			sortDirection = ListSortDirection.Ascending;
			sortProperty = null;
			isSorted = false;
		}

		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction) {
			// History grows only when the sort switches to a property with a different name.
			// Toggling direction on the same property adds nothing, and so does a first sort,
			// because sortProperty is still null then.
			if (sortProperty != null && sortProperty.Name != prop.Name) {
				history.Push(new PropertyAndDirection(sortProperty, sortDirection));
				if (history.Count > SortHistoryDepth) {
					// ToArray lists the stack top first, so pushing kept[Depth-1] down to kept[0]
					// keeps the newest entries with the newest on top. With depth 2 and stack
					// C,B,A, B and then C are pushed, giving C,B.
					var kept = history.ToArray();
					history.Clear();
					for (int i = SortHistoryDepth - 1; i >= 0; i--) {
						history.Push(kept[i]);
					}
				}
			}
			
			sortProperty = prop;
			sortDirection = direction;

			ApplySorting();
		}

		private void ApplySorting() {
			// Sorting only happens when the backing store is a List<T>. It raises Reset through
			// base.OnListChanged, which skips the reordering in this class's override.
			if (Items is List<T> list) {
				list.SortMerging(Compare);
				isSorted = true;
				base.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		/// <summary>
		/// Also serves as the IComparer that OnListChanged passes to BinarySearch.
		/// </summary>
		public int Compare(T lhs, T rhs) {
			int result = OnComparison(sortProperty, lhs, rhs);
			
			// invert if descending
			if (sortDirection == ListSortDirection.Descending)
				result = -result;

			// use history if items are equal
			if (result == 0) {
				foreach (var item in history) {
					int historyResult = OnComparison(item.Property, lhs, rhs);
					if (item.Direction == ListSortDirection.Descending) {
						historyResult = -historyResult;
					}
					if (historyResult != 0) {
						result = historyResult;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// A null item or null value sorts first. IComparable values use CompareTo. Other values
		/// compare as 0 when Equals holds, and otherwise by the ordinal comparison of their
		/// ToString results.
		/// </summary>
		private int OnComparison(PropertyDescriptor property, T lhs, T rhs) {
			var lhsValue = lhs == null ? null : property.GetValue(lhs);
			var rhsValue = rhs == null ? null : property.GetValue(rhs);

			if (lhsValue == null) {
				if (rhsValue != null) {
					return -1;
				}
				return 0;
			}
			
			if (rhsValue == null) {
				return 1;
			}

			if (lhsValue is IComparable) {
				return ((IComparable)lhsValue).CompareTo(rhsValue);
			}
			
			if (lhsValue.Equals(rhsValue)) {
				return 0;
			}
			
			return string.Compare(lhsValue.ToString(), rhsValue.ToString(), StringComparison.Ordinal);
		}

		/// <summary>
		/// The base event is raised first, so subscribers see the original change before any
		/// ItemMoved that follows.
		/// </summary>
		protected override void OnListChanged(ListChangedEventArgs e) {
			base.OnListChanged(e);

			if (!IsSortedCore) {
				return;
			}

			if (e.ListChangedType == ListChangedType.ItemAdded) {
				if (Items is List<T> list) {
					// Searches the first Count-1 elements, which for an appended item is every
					// element but itself. A miss returns the complement of the insert point:
					// appending 4 to [1,3,5] gives ~2, so the item moves from 3 to 2 and
					// ItemMoved(2, 3) is raised.
					int newIndex = list.BinarySearch(0, list.Count - 1, Items[e.NewIndex], this);
					if (newIndex < 0) {
						newIndex = ~newIndex;
					}
					if (e.NewIndex != newIndex) {
						var value = Items[e.NewIndex];
						Items.RemoveAt(e.NewIndex);
						Items.Insert(newIndex, value);
						base.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, e.NewIndex));
					}
				}
			}

			// The item is taken out, its position is searched for among the remaining items, and
			// it is put back there. If Items is not a List<T>, it returns to its old index. Items
			// is changed directly, so this move raises no further event.
			if ((e.ListChangedType == ListChangedType.ItemChanged) && (e.PropertyDescriptor != null) && e.PropertyDescriptor.Equals(sortProperty)) {
				var value = Items[e.NewIndex];
				Items.RemoveAt(e.NewIndex);
				int newIndex = e.NewIndex;
				if (Items is List<T> list) {
					newIndex = list.BinarySearch(value, this);
					if (newIndex < 0) {
						newIndex = ~newIndex;
					}
				}
				Items.Insert(newIndex, value);
			}
		}
	}

	/// <summary>
	/// StartThis starts the task and returns that same task, so it can be created and started in
	/// one expression. The CancelableTask overload starts the inner Task and returns the wrapper.
	/// </summary>
	public static class TaskExtensions
	{
		public static TTask StartThis<TTask>(this TTask task) where TTask : System.Threading.Tasks.Task {
			task.Start();
			return task;
		}

		public static Common.Threading.Tasks.CancelableTask<TResult> StartThis<TResult>(this Common.Threading.Tasks.CancelableTask<TResult> task) {
			task.Task.StartThis();
			return task;
		}
	}
}
