using System;
using System.Threading;
using System.Windows.Threading;

using Jalvivex.ClientTerminal.Framework.Threading.Standalone;
using Jalvivex.Common.Threading.Dispatcher;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Threading.Wpf
{
    /// <summary>
    /// Adapter for WPF dispatcher. Provides mechanism to run code on it
    /// </summary>
    public class WpfDispatcherProvider : IDispatcherProvider
    {
        private readonly System.Windows.Threading.Dispatcher dispatcher;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public WpfDispatcherProvider(System.Windows.Threading.Dispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }
            this.dispatcher = dispatcher;
        }

        public IDispatcherTaskResult RunOnDispatcher(
            Action action, 
            AsyncInvocationType async = AsyncInvocationType.Synchronous, 
            int msTimeOut = 5000, 
            DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return RunOnDispatcher(action, async, msTimeOut, priority, new object[0]);
        }

        public IDispatcherTaskResult RunOnDispatcher(
            Delegate method, 
            AsyncInvocationType async = AsyncInvocationType.Synchronous, 
            int msTimeOut = 5000,
            DispatcherPriority priority = DispatcherPriority.Normal, 
            params object[] args)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            // Asynchronous always queues, even when already on the dispatcher thread.
            if (async == AsyncInvocationType.Asynchronous)
            {
                // Starts an asynchronous operation but does not wait for it to complete. 
                return new DispatcherAsynchronouslyStartedWrappedTask(dispatcher.BeginInvoke(method, priority, args));
            }

            // The remaining modes only queue when called from another thread; on the dispatcher
            // thread they run inline.
            if (!dispatcher.CheckAccess())
            {
                if (async == AsyncInvocationType.AsyncIfRequired)
                {
                    // Starts an asynchronous operation but does not wait for it to complete. 
                    return new DispatcherAsynchronouslyStartedWrappedTask(dispatcher.BeginInvoke(method, priority, args));
                }

                // Waits until async operation will be completed or timed out
                DispatcherOperation operation = dispatcher.BeginInvoke(method, priority, args);
                DispatcherOperationStatus status;

                // Wait INFINITELY for this method
                if (msTimeOut == -1)
                {
                    status = operation.Wait(); 
                }
                else
                {
                    status = operation.Wait(TimeSpan.FromMilliseconds(msTimeOut));
                }

                // If operation is completed, we can return result, othrwise it was timed out
                if (status == DispatcherOperationStatus.Completed)
                {
                    return new DispatcherSynchronousTaskResult<object>(operation.Result);
                }

                // A timed-out operation is aborted so it does not run late after the caller has
                // given up.
                if (status != DispatcherOperationStatus.Aborted)
                {
                    operation.Abort();
                }

                const string message = "Synchronous invocation to Dispatcher (WPF UI) has been skipped due to timeout";
                logger.Warn(message);
                return DispatcherTaskResult.Timeout();

            }

            // Invokes the delegate directly as wea re called by the rigth thread
            return new DispatcherSynchronousTaskResult<object>(method.DynamicInvoke(args));
        }

        public Thread DispatcherThread
        {
            get { return dispatcher.Thread; }
        }
    }
}
