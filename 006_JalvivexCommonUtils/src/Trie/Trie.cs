/*
 * Prefix tree that maps string keys to lists of values, with one node per char. Add builds the
 * path as needed, while Remove and ContainsIndex only walk it. GetFromPrefix yields the values at
 * the prefix node and at all nodes below it. Each mutation bumps a version counter, and a running
 * enumeration throws if the counter changes.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils.Trie
{
	public class Trie<TValue> : ITrie<TValue>
	{
		private const int CharSize = 2;
		private const int CharSizeInBits = 16;

		private ITrieItem<TValue> rootNode = new TrieItem<TValue>();
		private int version;

		/// <summary>
		/// An empty prefix returns the root; with createIfMissing false, the walk returns null at
		/// the first missing char.
		/// </summary>
		private ITrieItem<TValue> GetPrefixNode(string prefix, bool createIfMissing)
		{
			var currentNode = rootNode;
			for (int i = 0; i < prefix.Length; i++)
			{
				var c = prefix[i];
				var nextNode = currentNode[c];
				if (nextNode == null)
				{
					if (!createIfMissing)
					{
						return null;
					}
					nextNode = new TrieItem<TValue>();
					currentNode[c] = nextNode;

				}
				currentNode = nextNode;
			}

			return currentNode;
		}
		public void Add(string index, TValue value)
		{
			var node = GetPrefixNode(index, true);
			node.Add(value);
			version++;
		}

		/// <summary>
		/// Remove does not prune emptied nodes, and it bumps the version even when nothing was
		/// removed.
		/// </summary>
		public bool Remove(string index, TValue value)
		{
			var node = GetPrefixNode(index, false);
			if (node == null)
			{
				return false;
			}

			var result = node.Remove(value);
			version++;
			return result;
		}

		public bool ContainsIndex(string index)
		{
			var node = GetPrefixNode(index, false);
			// Nodes on the path to a longer key hold no items: after Add("abc"), "ab" has a node,
			// but ContainsIndex("ab") is false.
			return node != null && node.Items != null && node.Items.Count > 0;
		}

		public void Clear()
		{
			rootNode = new TrieItem<TValue>();
			version++;
		}

		public IEnumerable<TValue> GetFromPrefix(string prefix)
		{
			// The iterator body runs on the first MoveNext, so the version is captured then, not
			// when GetFromPrefix is called.
			int currentVersion = version;
			var targetNode = GetPrefixNode(prefix, false);
			if (targetNode == null)
			{
				yield break;
			}

			// The explicit stack makes the walk depth-first, in child-dictionary order reversed by
			// the stack, so results are not in alphabetical order.
			var nodesToVisit = new Stack<ITrieItem<TValue>>();
			nodesToVisit.Push(targetNode);
			while (nodesToVisit.Count > 0)
			{
				targetNode = nodesToVisit.Pop();
				if (targetNode.Items != null)
				{
					var items = targetNode.Items;
					for (var i = 0; i < items.Count; i++)
					{
						// The check runs only before each yield, so a change made after the last
						// value has been yielded goes unnoticed.
						if (version != currentVersion)
						{
							throw new InvalidOperationException("Collection was modified; enumeration operation may not execute.");
						}
						yield return items[i];
					}
				}
				var children = targetNode.AllChildren();
				if (children != null)
				{
					foreach (var child in children)
					{
						nodesToVisit.Push(child);
					}
				}
			}
		}
	}
}
