/*
 * Adapts a WPF DispatcherOperation to IAsyncResult, and wraps it as an IDispatcherTaskResult in
 * Started status for calls queued without waiting. A ManualResetEventSlim serves as the wait
 * handle and is set once the operation completes or is aborted, while Result, Cancel and
 * IsCancelled act on the operation directly.
 */
using System;
using System.Threading;
using System.Windows.Threading;

using Jalvivex.Common.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Framework.Threading.Wpf
{
    public class DispatcherAsynchronouslyStartedWrappedTask : IDispatcherTaskResult
    {
        public DispatcherAsynchronouslyStartedWrappedTask(DispatcherOperation operation)
        {
            Status = DispatcherTaskStatus.Started;
            Task = new DispatcherOperationAsyncResultWrapper(operation);
        }

        public DispatcherTaskStatus Status { get; private set; }

        public DispatcherOperationAsyncResultWrapper Task { get; private set; }
    }

    public class DispatcherOperationAsyncResultWrapper : IAsyncResult
    {
        private readonly DispatcherOperation operation;

        private readonly ManualResetEventSlim handle;

        public DispatcherOperationAsyncResultWrapper(DispatcherOperation operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }
            this.operation = operation;
            handle = new ManualResetEventSlim(false);
            // Handlers are attached before the status is read, so an operation that finishes
            // between the two steps still sets the handle, and one already finished is caught by
            // the check below; setting the handle twice is harmless.
            operation.Completed += OnOperationCompleted;
            operation.Aborted += OnOperationAborted;
            DispatcherOperationStatus status = operation.Status;
            if (status == DispatcherOperationStatus.Aborted || status == DispatcherOperationStatus.Completed)
            {
                handle.Set();
            }
        }

        private void OnOperationAborted(object sender, EventArgs eventArgs)
        {
            handle.Set();
        }

        private void OnOperationCompleted(object sender, EventArgs e)
        {
            handle.Set();
        }

        #region IAsyncResult interface implementation

        public bool IsCompleted
        {
            // Only Completed counts here, yet the wait handle is also signaled on abort, so a
            // waiter should test IsCancelled too.
            get { return operation.Status == DispatcherOperationStatus.Completed; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return handle.WaitHandle; }
        }

        public object AsyncState
        {
            get { return null; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        #endregion IAsyncResult interface implementation

        public object Result
        {
            get { return operation.Result; }
        }

        public void Cancel()
        {
            // Abort affects only an operation still pending; it then raises Aborted, which signals
            // the handle.
            operation.Abort();
        }

        public bool IsCancelled
        {
            get { return operation.Status == DispatcherOperationStatus.Aborted; }
        }
    }
}
