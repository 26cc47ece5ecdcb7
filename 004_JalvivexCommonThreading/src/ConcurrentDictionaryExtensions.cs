using System.Collections.Concurrent;

namespace Jalvivex.Common.Threading
{
	public static class ConcurrentDictionaryExtensions
	{
		/// <summary>
		/// Puts the value under the key; true when the key was not there before.
		/// </summary>
		public static bool AddOrUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			var added = false;
			dictionary.AddOrUpdate(key, _ => { added = true; return value; }, (_, __) => { added = false; return value; });
			return added;
		}
	}
}
