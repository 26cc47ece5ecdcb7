/*
 * A call queued on a dispatcher thread, and the result objects that report what became of it.
 * DispatcherTask holds the delegate, its arguments and a completion source; the thread that runs
 * it completes that source through the TrySet methods, and callers wait on a CancelableTask built
 * over it. Results report Refused, Timeout, Executed with a value, or Started with the task, and
 * the adapter exposes such a task as an IAsyncResult.
 */
using System;
using System.Threading.Tasks;
using Jalvivex.Common.Threading.Tasks;

namespace Jalvivex.Common.Threading.Dispatcher
{
	/// <summary>
	/// A delegate and its arguments queued on a dispatcher thread, with the task that its caller
	/// waits on.
	/// </summary>
	public class DispatcherTask
	{
		/// <summary>
		/// Completed once by whoever runs the delegate; each later TrySet call changes nothing and
		/// returns false.
		/// </summary>
		private readonly TaskCompletionSource<object> completionSource = new TaskCompletionSource<object>();

		public DispatcherTask(Delegate action, object[] parameters)
		{
			Action = action;
			Params = parameters;
			Task = new CancelableTask<object>(completionSource);
		}

		public Delegate Action { get; }

		public object[] Params { get; }

		public CancelableTask<object> Task { get; }

		/// <summary>
		/// Both are checked: Cancel on Task sets its flag before its token cancels the source,
		/// while TrySetCanceled cancels the source without touching that flag.
		/// </summary>
		public bool IsCancelled => Task.IsCanceled || completionSource.Task.IsCanceled;

		public bool TrySetResult(object result) => completionSource.TrySetResult(result);

		public bool TrySetCanceled() => completionSource.TrySetCanceled();

		public bool TrySetException(Exception exception) => completionSource.TrySetException(exception);
	}

	public class DispatcherTaskResult : IDispatcherTaskResult
	{
		protected DispatcherTaskResult(DispatcherTaskStatus status)
		{
			Status = status;
		}

		public DispatcherTaskStatus Status { get; }

		public static DispatcherTaskResult Refused() => new DispatcherTaskResult(DispatcherTaskStatus.Refused);

		public static DispatcherTaskResult Timeout() => new DispatcherTaskResult(DispatcherTaskStatus.Timeout);
	}

	public class DispatcherSynchronousTaskResult<TResult> : DispatcherTaskResult
	{
		public DispatcherSynchronousTaskResult(TResult result) : base(DispatcherTaskStatus.Executed)
		{
			Result = result;
		}

		public TResult Result { get; }
	}

	public class DispatcherAsynchronouslyStartedTask : DispatcherTaskResult
	{
		/// <summary>
		/// A null task means nothing was started, so the result reports Refused instead of Started.
		/// </summary>
		public DispatcherAsynchronouslyStartedTask(CancelableTask<object> task)
			: base(task == null ? DispatcherTaskStatus.Refused : DispatcherTaskStatus.Started)
		{
			Task = task;
		}

		public CancelableTask<object> Task { get; }
	}

	/// <summary>
	/// Presents a dispatcher task as the IAsyncResult of ISynchronizeInvoke.
	/// </summary>
	public class CancelableTaskAsyncResultAdapter<TResult> : IAsyncResult
	{
		private readonly CancelableTask<TResult> task;

		public CancelableTaskAsyncResultAdapter(CancelableTask<TResult> task)
		{
			this.task = task;
		}

		public bool IsCompleted => ((IAsyncResult)task.Task).IsCompleted;

		public System.Threading.WaitHandle AsyncWaitHandle => ((IAsyncResult)task.Task).AsyncWaitHandle;

		public object AsyncState => null;

		public bool CompletedSynchronously => false;

		/// <summary>
		/// Blocks until the task ends; a fault or cancellation surfaces as the AggregateException
		/// thrown by Task.Result.
		/// </summary>
		public TResult EndInvoke() => task.Result;
	}
}
