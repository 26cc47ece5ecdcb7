/*
 * Runs an action or a delegate on a dispatcher thread and returns a task result. By default the
 * call is synchronous, has a 5000 ms timeout and uses Normal priority. The delegate overload
 * passes args to the method it runs.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Jalvivex.Common.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Framework.Threading {
    public interface IDispatcherProvider {
        IDispatcherTaskResult RunOnDispatcher(Action action, AsyncInvocationType async = AsyncInvocationType.Synchronous, int msTimeOut = 5000, DispatcherPriority priority = DispatcherPriority.Normal);
        IDispatcherTaskResult RunOnDispatcher(Delegate method, AsyncInvocationType async = AsyncInvocationType.Synchronous, int msTimeOut = 5000, DispatcherPriority priority = DispatcherPriority.Normal, params object[] args);
        Thread DispatcherThread { get; }
    }
}
