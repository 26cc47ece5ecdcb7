/*
 * Builds a pair of dispatcher-routing proxies over one owner: calls through the TUIInterface proxy
 * run on the given UI dispatcher, and calls through the TBackgroundInterface proxy run on a
 * background dispatcher thread. The context-checking interceptors for both interfaces, resolved
 * from ObjectResolver unless passed in, get the same dispatchers. The background thread is either
 * private to one setup or shared, through a reference-counted record, by every setup with the same
 * cooperation key. The returned IDisposable releases that thread; when the background interface
 * has no methods, no thread is made, backgroundResolver is null and disposing does nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Jalvivex.ClientTerminal.Framework.Resolver;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;
using Jalvivex.Common.Threading.Dispatcher;
using Jalvivex.Common.Utils;
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution
{
	public static class ContextResolutionUtil
	{
		private static void ExtractContextCheckers<TUIInterface, TBackgroundInterface>(
			out IContextCheckingInterceptor uiContextChecker,
			out IContextCheckingInterceptor backgroundContextChecker)
			where TUIInterface : class
			where TBackgroundInterface : class
		{
			uiContextChecker = ObjectResolver.Instance.Resolve<ContextCheckingInterceptor<TUIInterface>>();
			backgroundContextChecker = ObjectResolver.Instance.Resolve<ContextCheckingInterceptor<TBackgroundInterface>>();
		}

		public static IDisposable SetupContextResolution<TOwner, TUIInterface, TBackgroundInterface>(IDispatcherProvider uiDispatcherProvider,
			TOwner owner, out TUIInterface uiResolver, out TBackgroundInterface backgroundResolver) where TOwner : TUIInterface, TBackgroundInterface
			where TUIInterface : class
			where TBackgroundInterface : class
		{
			IContextCheckingInterceptor uiContextChecker, backgroundContextChecker;
			ExtractContextCheckers<TUIInterface, TBackgroundInterface>(out uiContextChecker, out backgroundContextChecker);

			return SetupContextResolution(uiDispatcherProvider, owner, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);
		}

		public static IDisposable SetupContextResolution<TOwner, TUIInterface, TBackgroundInterface>(IDispatcherProvider uiDispatcherProvider,
			TOwner owner, IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker,
			out TUIInterface uiResolver, out TBackgroundInterface backgroundResolver) where TOwner : TUIInterface, TBackgroundInterface
			where TUIInterface : class
			where TBackgroundInterface : class
		{
			// A background interface without methods, its own or inherited, gets no thread.
			// Otherwise this setup alone owns a new MTA thread named after the owner's type, e.g.
			// "Chart's background dispatcher thread" for an owner of type Chart.
			SynchronizedDispatcherThreadEx backgroundDispatcherProvider = hasMethods(typeof(TBackgroundInterface))
				? new SynchronizedDispatcherThreadEx(ApartmentState.MTA, owner.GetType().Name + "'s background dispatcher thread", true)
				: null;

			SetupContextResolutionInternal(uiDispatcherProvider, backgroundDispatcherProvider, owner, uiContextChecker, backgroundContextChecker,
				out uiResolver, out backgroundResolver);

			// The wrapper tolerates a null thread, so callers may always dispose the result.
			return new DisposableWrapper(backgroundDispatcherProvider);
		}

		public static IDisposable SetupUICooperativeContextResolution<TOwner, TUIInterface, TBackgroundInterface>(
			IDispatcherProvider uiDispatcherProvider,
			TOwner owner, IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker,
			out TUIInterface uiResolver, out TBackgroundInterface backgroundResolver) where TOwner : TUIInterface, TBackgroundInterface
			where TUIInterface : class
			where TBackgroundInterface : class
		{
			// The UI dispatcher provider serves as the cooperation key, so all cooperative setups
			// on one UI dispatcher share a single background thread, named after the UI dispatcher
			// thread.
			return SetupCooperativeContextResolution(uiDispatcherProvider, owner, uiContextChecker, backgroundContextChecker, out uiResolver,
				out backgroundResolver, uiDispatcherProvider, uiDispatcherProvider.DispatcherThread.Name);
		}

		public static IDisposable SetupCooperativeContextResolution<TOwner, TUIInterface, TBackgroundInterface>(
			IDispatcherProvider uiDispatcherProvider,
			TOwner owner, out TUIInterface uiResolver, out TBackgroundInterface backgroundResolver, object cooperationKey,
			string cooperationName = null) where TOwner : TUIInterface, TBackgroundInterface
			where TUIInterface : class
			where TBackgroundInterface : class
		{
			IContextCheckingInterceptor uiContextChecker, backgroundContextChecker;
			ExtractContextCheckers<TUIInterface, TBackgroundInterface>(out uiContextChecker, out backgroundContextChecker);

			return SetupCooperativeContextResolution(uiDispatcherProvider, owner, uiContextChecker, backgroundContextChecker, out uiResolver,
				out backgroundResolver, cooperationKey, cooperationName);
		}

		public static IDisposable SetupCooperativeContextResolution<TOwner, TUIInterface, TBackgroundInterface>(
			IDispatcherProvider uiDispatcherProvider,
			TOwner owner, IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker,
			out TUIInterface uiResolver, out TBackgroundInterface backgroundResolver, object cooperationKey,
			string cooperationName = null) where TOwner : TUIInterface, TBackgroundInterface
			where TUIInterface : class
			where TBackgroundInterface : class
		{
			// Create either adds a reference to the existing record for the key or makes a new
			// one; each returned wrapper's Dispose drops one reference.
			var backgroundRecord = hasMethods(typeof(TBackgroundInterface))
											? BackgroundThreadRecord.Create(cooperationKey, cooperationName)
											: null;

			SetupContextResolutionInternal(uiDispatcherProvider,
				backgroundRecord == null ? null : backgroundRecord.DispatcherProvider,
				owner, uiContextChecker, backgroundContextChecker,
				out uiResolver, out backgroundResolver);

			return new DisposableWrapper(backgroundRecord);
		}

		private static void SetupContextResolutionInternal<TOwner, TUIInterface, TBackgroundInterface>(IDispatcherProvider uiDispatcherProvider,
			IDispatcherProvider backgroundDispatcherProvider,
			TOwner owner, IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker,
			out TUIInterface uiResolver, out TBackgroundInterface backgroundResolver) where TOwner : TUIInterface, TBackgroundInterface
			where TUIInterface : class
			where TBackgroundInterface : class
		{
			uiContextChecker.DispatcherProvider = uiDispatcherProvider;
			// May be null when there is no background thread, matching backgroundResolver being
			// left at its default.
			backgroundContextChecker.DispatcherProvider = backgroundDispatcherProvider;

			uiResolver = DispatcherResolvingProxyCreator.Instance.Create<TUIInterface>(owner, uiDispatcherProvider);
			backgroundResolver = backgroundDispatcherProvider == null
									? default(TBackgroundInterface)
									: DispatcherResolvingProxyCreator.Instance.Create<TBackgroundInterface>(owner, backgroundDispatcherProvider);
		}

		/// <summary>
		/// Memoized per type because every setup asks again. GetMethods on an interface type skips
		/// the interfaces it inherits, so those are checked as well.
		/// </summary>
		private static readonly Func<Type, bool> hasMethods =
			Memoization.ThreadsafeMemoize<Type, bool>(type => type.GetMethods().Length != 0
				|| Array.Exists(type.GetInterfaces(), i => i.GetMethods().Length != 0));

		private class DisposableWrapper : IDisposable
		{
			private readonly IDisposable disposable;

			public DisposableWrapper(IDisposable disposable)
			{
				this.disposable = disposable;
			}

			public void Dispose()
			{
				if (disposable != null)
					disposable.Dispose();
			}
		}

		/// <summary>
		/// One shared background thread per cooperation key, reference-counted across setups.
		/// Example: two setups with key K raise the count to 1 then 2, and only the first creates
		/// the thread. The first dispose drops the count to 1 and returns; the second drops it to
		/// 0, removes K from the map and disposes the thread.
		/// </summary>
		private class BackgroundThreadRecord : IDisposable
		{
			private static readonly ConcurrentDictionary<object, BackgroundThreadRecord> backgroundThreads =
				new ConcurrentDictionary<object, BackgroundThreadRecord>();

			private readonly object cooperationKey;
			private readonly string cooperationName;
			private readonly object syncRoot = new object();
			private int referenceCount;

			private BackgroundThreadRecord(object cooperationKey, string cooperationName)
			{
				this.cooperationKey = cooperationKey;
				this.cooperationName = cooperationName;
			}

			private SynchronizedDispatcherThreadEx thread;

			public IDispatcherProvider DispatcherProvider
			{
				get { return thread; }
			}

			public static BackgroundThreadRecord Create(object cooperationKey, string cooperationName)
			{
				// Under concurrent calls GetOrAdd may run the factory more than once, but only one
				// record is stored and returned for the key, and the reference is then added under
				// that record's lock.
				var record = backgroundThreads.GetOrAdd(cooperationKey, unused => new BackgroundThreadRecord(cooperationKey, cooperationName));
				record.AddReference();

				return record;
			}

			private void AddReference()
			{
				lock (syncRoot)
				{
					// The thread is created on the first reference only; with no cooperation name
					// and key K it is named "`K` coop background dispatcher thread".
					if (referenceCount == 0)
						thread = new SynchronizedDispatcherThreadEx(ApartmentState.MTA,
							$"`{cooperationName ?? cooperationKey}` coop background dispatcher thread", true);

					referenceCount++;
				}
			}

			public void Dispose()
			{
				SynchronizedDispatcherThreadEx thread;
				lock (syncRoot)
				{
					referenceCount--;
					if (referenceCount > 0)
						return;

					// The thread field is cleared inside the lock, while the map entry is removed
					// and the thread disposed outside it, so disposing the thread never runs while
					// holding syncRoot.
					thread = this.thread;
					this.thread = null;
				}

				backgroundThreads.TryRemove(cooperationKey, out var unused);
				thread.Dispose();
			}
		}
	}
}
