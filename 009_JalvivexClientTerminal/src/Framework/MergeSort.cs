/*
 * A stable merge sort for List<T>. SortMerge halves the list into copies, sorts each half
 * recursively and merges the results into a new list. SortMerging copies that result back into the
 * caller's list, so the list is sorted in place.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework {

	public static class MergeSort {
		
		public static List<T> SortMerging<T>(this List<T> list, Comparison<T> comparison) {
			var result = SortMerge(list, comparison);
			for (int i = 0; i < result.Count; i++) {
				list[i] = result[i];
			}
			return list;
		}
		
		public static List<T> SortMerge<T>(List<T> list) where T : IComparable {
			return SortMerge(list, (x, y) => { return x.CompareTo(y); });
		}

		public static List<T> SortMerge<T>(List<T> list, Comparison<T> comparison) {
			if (list.Count <= 1) {
				return list;
			}

			List<T> left = list.GetRange(0, list.Count / 2);
			List<T> right = list.GetRange(left.Count, list.Count - left.Count);

			return Merge(SortMerge(left, comparison), SortMerge(right, comparison), comparison);
		}

		/// <summary>
		/// Removes from the front of both inputs as it goes, so they must be scratch lists, as
		/// GetRange copies are.
		/// </summary>
		static List<T> Merge<T>(List<T> left, List<T> right, Comparison<T> comparison) {
			List<T> result = new List<T>();

			while ((left.Count > 0) && (right.Count > 0)) {
				// Using <= takes the left element on ties, which keeps the sort stable: merging
				// [a1] and [a2] with equal keys gives [a1, a2].
				if (comparison(left[0], right[0]) <= 0) {
					result.Add(left[0]);
					left.RemoveAt(0);
				} else {
					result.Add(right[0]);
					right.RemoveAt(0);
				}
			}

			result.AddRange(left);
			result.AddRange(right);

			return result;
		}
	}

}
