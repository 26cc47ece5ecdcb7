/*
 * Wraps a one-argument function with its own cache, so each distinct argument is computed once per
 * wrapper. Memoize uses a plain Dictionary and ThreadsafeMemoize uses
 * ConcurrentDictionary.GetOrAdd.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
	public static class Memoization
	{
		public static Func<TArgument, TResult> Memoize<TArgument, TResult>(this Func<TArgument, TResult> func)
		{
			// Dictionary is not synchronized, so this wrapper is for a single thread; a null
			// argument throws from TryGetValue.
			var cache = new Dictionary<TArgument, TResult>();
			return argument =>
			{
				TResult value;
				if (cache.TryGetValue(argument, out value))
				{
					return value;
				}

				value = func(argument);
				cache.Add(argument, value);
				return value;
			};
		}

		private class ThreadsafeMemoizeCache<TArgument, TResult>
		{
			readonly ConcurrentDictionary<TArgument, TResult> cache = new ConcurrentDictionary<TArgument, TResult>();

			public TResult GetOrAdd(TArgument key, Func<TArgument, TResult> valueFactory)
			{
				return cache.GetOrAdd(key, valueFactory);
			}
		}

		public static Func<TArgument, TResult> ThreadsafeMemoize<TArgument, TResult>(this Func<TArgument, TResult> func)
		{
			var cache = new ThreadsafeMemoizeCache<TArgument, TResult>();
			// Under contention GetOrAdd may run func more than once for the same key, but only one
			// result is stored and returned.
			return argument => cache.GetOrAdd(argument, func);
		}
	}
}
