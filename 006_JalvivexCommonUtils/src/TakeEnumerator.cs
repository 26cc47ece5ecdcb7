/*
 * Walks list indexes 0 to actualCount - 1; MoveNext stops at actualCount, not at list.Count.
 */
using System.Collections;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
	public class TakeEnumerator<T> : IEnumerator<T>
	{
		private readonly int actualCount;
		private readonly IList<T> list;
		int index = -1;

		public TakeEnumerator(IList<T> list, int actualCount)
		{
			this.actualCount = actualCount;
			this.list = list;
		}

		#region IEnumerator

		public bool MoveNext()
		{
			index++;
			return index < actualCount;
		}

		public void Reset()
		{
			index = -1;
		}

		/// <summary>
		/// The list is read directly, so Current is valid only after MoveNext has returned true.
		/// </summary>
		public T Current => list[index];

		object IEnumerator.Current => Current;

		public void Dispose()
		{ }
		#endregion
	}
}
