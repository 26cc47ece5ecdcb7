/*
 * Trie node that creates its child map and its value list only on first use. Until then both are
 * null, and the getters return null for missing children instead of throwing.
 */
using System.Collections.Generic;

namespace Jalvivex.Common.Utils.Trie
{
	internal class TrieItem<TValue> : ITrieItem<TValue>
	{
		private IList<TValue> items;
		private Dictionary<char, ITrieItem<TValue>> children;

		public ITrieItem<TValue> this[char index]
		{
			get
			{
				if (children == null)
				{
					return null;
				}
				if (!children.TryGetValue(index, out var result))
				{
					return null;
				}
				return result;
			}
			set
			{
				if (children == null)
				{
					children = new Dictionary<char, ITrieItem<TValue>>();
				}
				// An existing child for the same char is replaced.
				children[index] = value;
			}
		}

		/// <summary>
		/// The method is reachable only through ITrieItem; it returns the live Values view, or null
		/// when no child has been added.
		/// </summary>
		IEnumerable<ITrieItem<TValue>> ITrieItem<TValue>.AllChildren()
		{
			if (children == null)
			{
				return null;
			}
			return children.Values;
		}

		public IList<TValue> Items => items;

		/// <summary>
		/// Duplicate values are kept, and Remove deletes only the first equal occurrence, following
		/// List.Remove.
		/// </summary>
		public void Add(TValue value)
		{
			if (items == null)
			{
				items = new List<TValue>();
			}
			items.Add(value);
		}

		public bool Remove(TValue value)
		{
			if (items == null)
			{
				return false;
			}
			return items.Remove(value);
		}
	}
}
