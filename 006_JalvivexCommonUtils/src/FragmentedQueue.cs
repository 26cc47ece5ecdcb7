/*
 * Serves a lazily obtained sequence in pieces, one chunk per FindNextChunk call, and returns null
 * when none remain. The dataSource delegate is called only on the first FindNextChunk, and the
 * chunk enumerator built with SplitToChunks and chunkSize is then kept for all later calls.
 */
using Jalvivex.Common.Utils.Extensions;
using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
	public class FragmentedQueue<T>
	{
		private readonly Func<IEnumerable<T>> _dataSource;
		private readonly int _chunkSize;

		public FragmentedQueue(Func<IEnumerable<T>> dataSource, int chunkSize)
		{
			if(chunkSize < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(chunkSize));
			}

			_dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			_chunkSize = chunkSize;
		}

		/// <summary>
		/// This is created once and never reset, so the source is fetched and enumerated only once
		/// per instance.
		/// </summary>
		private IEnumerator<IEnumerable<T>> _chunksEnumerator;
		public IEnumerable<T> FindNextChunk()
		{
			if (_chunksEnumerator == null)
			{
				var source = _dataSource();
				if(source == null)
				{
					throw new InvalidOperationException("Data source is null");
				}

				_chunksEnumerator = source.SplitToChunks(_chunkSize).GetEnumerator();
			}

			if (_chunksEnumerator.MoveNext())
			{
				return _chunksEnumerator.Current;
			}

			return null;
		}
	}
}
