/*
 * Maps elements to a fixed pool of lock objects by hash code, so equal elements share a lock and
 * unequal ones may also share one.
 */
using System;
using System.Linq;

namespace Jalvivex.Common.Utils
{
	public class StripedLock<T>
	{
		private readonly uint _cellsCount;
		private readonly object[] _locks;

		public StripedLock(uint cellsCount)
		{
			_cellsCount = cellsCount;
			_locks = Enumerable.Range(0, (int)_cellsCount).Select(_ => new object()).ToArray();
		}

		public object GetLock(T elem)
		{
			// An int % uint is computed as long, so the remainder lies strictly between
			// -cellsCount and cellsCount and Abs gives a valid index; a cellsCount of 0 throws
			// DivideByZeroException.
			return _locks[Math.Abs(elem.GetHashCode() % _cellsCount)];
		}
	}
}
