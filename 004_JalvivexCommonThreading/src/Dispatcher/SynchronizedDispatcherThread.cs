/*
 * Runs delegates one at a time, in the order they were posted, on its own thread, which can be
 * given an apartment state. Callers post through BeginInvoke, Invoke or RunOnDispatcher, which add
 * DispatcherTask items to a blocking queue under a lock. The worker's Loop takes each item and
 * completes it with the delegate's result, its exception, or a cancellation. PushShutdownTask
 * queues a marker, and any posting after it is refused. Terminate also cancels the token and every
 * pending item, and Dispose frees the queue and the token source only after the worker thread has
 * finished.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.Common.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using NLog;

namespace Jalvivex.Common.Threading.Dispatcher
{
	public class SynchronizedDispatcherThread : IDisposable, ISynchronizeInvoke
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private static int threadCounter = 0;

		/// <summary>
		/// Interlocked gives each instance a distinct number, starting at 1, which is used in the
		/// default thread name and in log messages.
		/// </summary>
		private readonly int threadId = Interlocked.Increment(ref threadCounter);

		private readonly ManualResetEvent threadInitializedSync = new ManualResetEvent(false);
		private readonly CancellationToken token;
		private readonly Thread thread;
		private readonly CancellationTokenSource tokenSource = new CancellationTokenSource();
		private readonly BlockingCollection<DispatcherTask> taskQueue = new BlockingCollection<DispatcherTask>();

		private readonly TaskCompletionSource<object> threadFinishedTaskSource = new TaskCompletionSource<object>();

		private SafeFileHandle nativeThreadHandle;

		private bool terminationRequested;
		private bool inTask;
		private bool shutdownRequested;
		private bool disposed;
		private Exception fatalException;

		public SynchronizedDispatcherThread(ApartmentState threadApartmentState, string threadName, bool isBackground = true)
		{
			this.token = this.tokenSource.Token;

			this.thread = new Thread(this.InitializeThread) { IsBackground = isBackground };
		    this.thread.Name = (threadName != null) ? threadName : "Synchronized Dispatcher Thread #" + threadId;
			if (threadApartmentState != ApartmentState.Unknown)
			    this.thread.SetApartmentState(threadApartmentState);

		    this.thread.Start();
			// Blocks until the worker has opened its native handle, so NativeThreadHandle is
			// already set when the constructor returns.
			this.threadInitializedSync.WaitOne();
			this.threadInitializedSync.Dispose();
		}

		public Thread Thread
		{
			get
			{
				return this.thread;
			}
		}

		private string InternalName
		{
			get
			{
				return string.Format("Synchronized dispatcher thread '{0}' id={1}", this.thread.Name, this.threadId);
			}
		}

		[DllImport("kernel32.dll")]
		private static extern uint GetCurrentThreadId();

		[Flags]
		private enum ThreadAccess : int
		{
			TERMINATE = 0x0001,
			SUSPEND_RESUME = 0x0002,
			GET_CONTEXT = 0x0008,
			SET_CONTEXT = 0x0010,
			SET_INFORMATION = 0x0020,
			QUERY_INFORMATION = 0x0040,
			SET_THREAD_TOKEN = 0x0080,
			IMPERSONATE = 0x0100,
			DIRECT_IMPERSONATION = 0x0200,
		}

		[DllImport("kernel32.dll")]
		static extern SafeFileHandle OpenThread(ThreadAccess dwDesiredAccess, bool bInheritHandle, uint dwThreadId);	

		private void InitializeThread()
		{
			try
			{
				// Opens the handle with query access only; it is opened on the worker itself so
				// that it refers to that thread.
				this.nativeThreadHandle = OpenThread(ThreadAccess.QUERY_INFORMATION, false, GetCurrentThreadId());
				this.threadInitializedSync.Set();
				this.Run();

				this.threadFinishedTaskSource.SetResult(null);
			}
			catch (Exception ex)
			{
				this.fatalException = ex;
				this.threadFinishedTaskSource.TrySetException(ex);
				// The exception is stored in FatalException and faults the finished task before it
				// is rethrown, so the continuation in Dispose still runs.
				throw;
			}
		}

		private void Run()
		{
			while (true)
			{
				try
				{
					// Loop returns only once termination is requested, the token is cancelled or
					// the shutdown marker is taken. Because it always returns true, this inner
					// loop makes a single pass.
					while (!this.Loop())
					{
					}
				}
				catch (ThreadAbortException ex)
				{
					// An abort meant for the current task can arrive outside Loop's own handler,
					// for example when inTask is cleared while the abort is in flight. Resetting
					// it here restarts the loop instead of ending the thread. Any other abort is
					// re-raised at the end of the catch block and reaches InitializeThread.
					if (ex.ExceptionState is AbortCurrentTaskState)
					{
						Thread.ResetAbort();
						continue;
					}
					logger.Warn(ex, "{0} was aborted.", this.InternalName);
				}
				catch (Exception ex)
				{
					logger.Fatal(ex, "Exception in {0}.", this.InternalName);
				}

				break;
			}
		}

		private bool Loop()
		{
			while (!this.terminationRequested)
			{
				DispatcherTask task;
				try
				{
					// Take blocks until an item arrives. Cancelling the token in Terminate wakes
					// it with OperationCanceledException.
					task = this.taskQueue.Take(this.token);
				}
				catch (OperationCanceledException)
				{
					return true;
				}

				if (task is ShutdownTask)
				{
					return true;
				}
				
				// Items cancelled while queued, for example by a RunOnDispatcher timeout, are
				// dropped without being run.
				if (!task.IsCancelled)
				{
					try
					{
						this.inTask = true;
						// DynamicInvoke wraps exceptions thrown by the delegate in
						// TargetInvocationException, so that wrapper is what reaches the task.
						task.TrySetResult(task.Action.DynamicInvoke(task.Params));
					}
					catch (ThreadAbortException ex)
					{
						if (ex.ExceptionState is AbortCurrentTaskState)
						{
							task.TrySetCanceled();
							// Only the running delegate is abandoned, and the worker goes on with
							// the next queued item.
							Thread.ResetAbort();
						}
						else
						{
							task.TrySetException(ex);
							throw;
						}
					}
					catch (Exception ex)
					{
						task.TrySetException(ex);
						logger.Error(ex, "Error invoking task in {0}", InternalName);
					}
					finally
					{
						this.inTask = false;
					}
				}
			}
			return true;
		}

		public object Invoke(Delegate method, params object[] args)
		{
			return this.Invoke(method, true, args);
		}

		private object Invoke(Delegate method, bool strict, object[] args)
		{
			var task = this.BeginInvoke(method, strict, args);
			// Task.Wait rethrows a delegate failure as an AggregateException, and it blocks
			// forever if called from the worker itself.
			task.Task.Wait();
			return task.Result;
		}

		public CancelableTask<object> BeginInvoke(Delegate method, params object[] args)
		{
			return this.BeginInvoke(method, true, args);
		}

		protected CancelableTask<object> BeginInvoke(Delegate method, bool strict, object[] args)
		{
			lock (this.taskQueue)
			{
				// After shutdown, strict callers get an exception, while RunOnDispatcher uses the
				// non-strict form and receives null.
				if (this.shutdownRequested)
				{
					if (strict)
					{
						throw new InvalidOperationException(InternalName + " is shutting down, you can't post any more tasks.");
					}
					return null;
				}

				var task = new DispatcherTask(method, args);
				this.taskQueue.Add(task);
				return task.Task;
			}
		}

		IAsyncResult ISynchronizeInvoke.BeginInvoke(Delegate method, object[] args)
		{
			return new CancelableTaskAsyncResultAdapter<object>(this.BeginInvoke(method, args));
		}

		object ISynchronizeInvoke.EndInvoke(IAsyncResult result)
		{
			// This only works with results from this class's BeginInvoke; any other IAsyncResult
			// makes the cast throw.
			return ((CancelableTaskAsyncResultAdapter<object>) result).EndInvoke();
		}

		public bool ShutdownRequested
		{
			get
			{
				return this.shutdownRequested;
			}
		}

		public void PushShutdownTask()
		{
			var task = new ShutdownTask();
			// The marker and the flag change under the same lock that BeginInvoke takes, so work is
			// either queued ahead of the marker or refused.
			lock (this.taskQueue)
			{
				this.taskQueue.Add(task);
				this.shutdownRequested = true;
			}
		}

		public bool InvokeRequired
		{
			get
			{
				return (this.thread != Thread.CurrentThread);
			}
		}

		public SafeFileHandle NativeThreadHandle
		{
			get
			{
				return this.nativeThreadHandle;
			}
		}

		public Exception FatalException
		{
			get
			{
				return this.fatalException;
			}
		}

		public void Terminate()
		{
			// Setting the flag before cancelling the token stops Loop after the current item even
			// if Take has already returned.
			this.terminationRequested = true;
			this.tokenSource.Cancel();
			if (!this.shutdownRequested)
				this.PushShutdownTask();

			// Queued items are cancelled so that callers waiting on them stop blocking once the
			// worker quits taking from the queue; no more can be posted once shutdown is pushed.
			foreach (var task in this.taskQueue)
				task.TrySetCanceled();
		}

		public void AbortCurrentTask()
		{
			// Aborts only while a delegate is running, so an idle worker blocked in Take is never
			// aborted.
			if (this.inTask)
				this.thread.Abort(new AbortCurrentTaskState());
		}

		public IDispatcherTaskResult RunOnDispatcher(Action action, AsyncInvocationType async = AsyncInvocationType.Synchronous, int msTimeOut = 5000)
		{
			return this.RunOnDispatcher(action, async, msTimeOut, null);
		}

		public IDispatcherTaskResult RunOnDispatcher(Delegate method, AsyncInvocationType async = AsyncInvocationType.Synchronous, int msTimeOut = 5000, params object[] args)
		{
			if (method == null)
				throw new ArgumentNullException("method");

			if (async == AsyncInvocationType.Asynchronous)
				return new DispatcherAsynchronouslyStartedTask(this.BeginInvoke(method, false, args));
			
			// Calls from the worker itself run inline, because queuing and then waiting would
			// block the only thread that can run the delegate.
			if (Thread.CurrentThread.ManagedThreadId == this.Thread.ManagedThreadId)
				return new DispatcherSynchronousTaskResult<object>(method.DynamicInvoke(args));

			if (async == AsyncInvocationType.AsyncIfRequired)
				return new DispatcherAsynchronouslyStartedTask(this.BeginInvoke(method, false, args));
			
			var task = this.BeginInvoke(method, false, args);
			// Null means the shutdown marker has already been pushed.
			if (task == null)
				return DispatcherTaskResult.Refused();

			// With the default 5000, a delegate still running after 5 seconds produces a Timeout
			// result. Wait also rethrows a delegate failure as an AggregateException.
			if (task.Task.Wait(msTimeOut))
				return new DispatcherSynchronousTaskResult<object>(task.Result);

			if (!task.IsCanceled)
				task.Cancel();
			logger.Warn(InternalName + " skipped synchronous delegate execution due to timeout of " + msTimeOut);
			return DispatcherTaskResult.Timeout();
		}

		[Obsolete("It suspends a thread and can create dead-locks on one-core systems")]
		public StackTrace GetStackTrace()
		{
			this.thread.Suspend();
			StackTrace stackTrace = null;
			try
			{
			}
			finally
			{
				try
				{
					this.thread.Resume();
				}
				catch
				{
				}
			}

			return stackTrace;
		}

		public int QueueLength
		{
			get
			{
				// The count includes a queued shutdown marker but not the item currently running,
				// because Take has already removed it.
				return this.taskQueue.Count;
			}
		}

		public void Dispose()
		{
			if (this.disposed)
				return;

			if (!this.terminationRequested)
				this.Terminate();

			// The queue and the token source are disposed only after the worker has finished,
			// since it may still be blocked in Take using both.
			this.threadFinishedTaskSource.Task.ContinueWith(t => this.DisposeInternal());
			this.disposed = true;
		}

		private void DisposeInternal()
		{
			this.taskQueue.Dispose();
			this.tokenSource.Dispose();
		}

		private class ShutdownTask : DispatcherTask
		{
			/// <summary>
			/// This marker carries no delegate; Loop checks for it before invoking anything.
			/// </summary>
			public ShutdownTask() : base(null, null)
			{
			}
		}

		/// <summary>
		/// Passed as the abort state, this lets the handlers tell an AbortCurrentTask abort apart
		/// from any other abort.
		/// </summary>
		private class AbortCurrentTaskState
		{
			public AbortCurrentTaskState()
			{
			}
		}
	}
}
