/*
 * Steps over an IList by index, both forward and back. Count is read again on every move, so
 * changes to the list during iteration are seen and do not make it throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
	public class MutableCollectionIndexedEnumerator<T> : IEnumerator<T>
	{
		private readonly IList<T> _dataSource;
		public MutableCollectionIndexedEnumerator(IList<T> dataSource)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException(nameof(dataSource));
			}

			_dataSource = dataSource;
			CurrentIndex = -1;
		}

		public void Dispose()
		{
		}

		public int CurrentIndex { get; private set; }

		/// <summary>
		/// The index stops at Count, so repeated MoveNext calls past the end stay there, and a
		/// MoveBack from there lands on Count - 1.
		/// </summary>
		public bool MoveNext()
		{
			if (!IsEnd)
			{
				++CurrentIndex;
			}

			return IsValidIndex;
		}

		private bool IsReset => CurrentIndex < 0;
        
		private bool IsEnd => CurrentIndex >= _dataSource.Count;
		
		private bool IsValidIndex => !IsReset && !IsEnd;

		public bool MoveBack()
		{
			if (!IsReset)
			{
				--CurrentIndex;
			}

			return IsValidIndex;
		}

		public void Reset()
		{
			CurrentIndex = -1;
		}

		object IEnumerator.Current => Current;

		/// <summary>
		/// When the index is out of range, including after the list shrinks, Current gives
		/// default(T) instead of throwing.
		/// </summary>
		public T Current
		{
			get
			{
				if (!IsValidIndex)
				{
					return default(T);
				}
				return _dataSource[CurrentIndex];
			}
		}
	}
}
