/*
 * Exposes a SynchronizedDispatcherThread as an IDispatcherProvider, so its thread can be handed to
 * code such as ContextCheckingInterceptor, which compares the calling thread against
 * DispatcherThread.
 */
using System;
using System.Threading;
using System.Windows.Threading;

using Jalvivex.Common.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Framework.Threading.Standalone
{
    /// <summary>
    /// Wrapper over standard <see cref="SynchronizedDispatcherThread"/> with IDispatcherProvider methods exposed.
    /// </summary>
    public class SynchronizedDispatcherThreadEx : SynchronizedDispatcherThread, IDispatcherProvider
    {
        public SynchronizedDispatcherThreadEx(ApartmentState threadApartmentState, string threadName, bool isBackground=true)
            : base(threadApartmentState, threadName, isBackground)
        {
        }

        public IDispatcherTaskResult RunOnDispatcher
            (Action action,
             AsyncInvocationType async = AsyncInvocationType.Synchronous,
             int msTimeOut = 5000,
             DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // The explicit base. selects the inherited overload; without it, this three-argument
            // call would bind back to this method with the default priority and recurse.
            return base.RunOnDispatcher(action, async, msTimeOut);
        }

        public IDispatcherTaskResult RunOnDispatcher
            (Delegate method,
             AsyncInvocationType async = AsyncInvocationType.Synchronous,
             int msTimeOut = 5000,
             DispatcherPriority priority = DispatcherPriority.Normal,
             params object[] args)
        {
            return base.RunOnDispatcher(method, async, msTimeOut, args);
        }

        public Thread DispatcherThread
        {
            // Returns the thread owned by the base class, whose ManagedThreadId callers compare to
            // the current thread.
            get { return base.Thread; }
        }
    }
}
