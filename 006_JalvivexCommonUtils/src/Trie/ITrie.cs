/*
 * Declares a trie keyed by strings and its nodes, each reached from its parent by one character
 * and holding a list of values.
 */
using System.Collections.Generic;

namespace Jalvivex.Common.Utils.Trie
{
	public interface ITrie<TValue>
	{
		void Add(string index, TValue value);
		bool Remove(string index, TValue value);
		IEnumerable<TValue> GetFromPrefix(string prefix);
	}

	internal interface ITrieItem<TValue>
	{
		ITrieItem<TValue> this[char index] { get; set; }
		IEnumerable<ITrieItem<TValue>> AllChildren();
		IList<TValue> Items { get; }
		void Add(TValue value);
		bool Remove(TValue value);
	}
}
