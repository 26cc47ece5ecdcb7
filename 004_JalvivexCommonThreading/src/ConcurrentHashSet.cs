using System.Collections.Concurrent;

namespace Jalvivex.Common.Threading
{
	/// <summary>
	/// A thread-safe set.
	/// </summary>
	public class ConcurrentHashSet<T>
	{
		private readonly ConcurrentDictionary<T, byte> items = new ConcurrentDictionary<T, byte>();

		/// <summary>
		/// False when the item is already in the set.
		/// </summary>
		public bool TryAdd(T item) => this.items.TryAdd(item, 0);

		public bool Contains(T item) => this.items.ContainsKey(item);
	}
}
