/*
 * Creates objects with Activator.CreateInstance, cached by type, so every request for the same
 * type returns the same object.
 */
using System;

namespace Jalvivex.Common.Utils
{
	public class MemoizedActivator : IActivator
	{
		private readonly Func<Type, object> createInstanceMemoized;

		public MemoizedActivator(bool threadsafe)
		{
			// The threadsafe flag picks the ConcurrentDictionary cache; otherwise the cache is a
			// Dictionary.
			createInstanceMemoized = threadsafe ? Memoization.ThreadsafeMemoize<Type, object>(Activator.CreateInstance) : Memoization.Memoize<Type, object>(Activator.CreateInstance);
		}

		public object CreateInstance(Type type)
		{
			return createInstanceMemoized(type);
		}
	}
}
