using System;
using System.Threading;
using System.Threading.Tasks;

namespace Jalvivex.Common.Threading.Tasks
{
	/// <summary>
	/// A task with its own cancellation: Cancel marks it canceled, signals the token that its body
	/// receives, and raises Canceled once. A continuation canceled by its caller cancels the task
	/// that it continues.
	/// </summary>
	public class CancelableTask<TResult> : ICancelableTask
	{
		private readonly CancellationTokenSource tokenSource;
		private readonly Task<TResult> task;
		private int canceled;

		/// <summary>
		/// A cold task: the body runs on Start and receives the task's cancellation token.
		/// </summary>
		public CancelableTask(Func<CancellationToken, TResult> function)
		{
			this.tokenSource = new CancellationTokenSource();
			var token = this.tokenSource.Token;
			this.task = new Task<TResult>(() => function(token), token);
		}

		/// <summary>
		/// A task completed by the source's owner; Cancel cancels the source's task.
		/// </summary>
		public CancelableTask(TaskCompletionSource<TResult> completionSource)
			: this(completionSource.Task, new CancellationTokenSource())
		{
			this.tokenSource.Token.Register(() => completionSource.TrySetCanceled());
		}

		public CancelableTask(Task<TResult> task, CancellationTokenSource tokenSource)
		{
			this.task = task;
			this.tokenSource = tokenSource;
		}

		public Task<TResult> Task => this.task;

		public TResult Result => this.task.Result;

		public TaskStatus Status => this.task.Status;

		public bool IsCanceled => this.canceled != 0;

		public event EventHandler Canceled;

		public void Start()
		{
			this.task.Start();
		}

		public void Cancel()
		{
			if (Interlocked.Exchange(ref this.canceled, 1) != 0)
			{
				return;
			}
			this.tokenSource.Cancel();
			this.Canceled?.Invoke(this, EventArgs.Empty);
		}

		public CancelableTask<TNewResult> ContinueWith<TNewResult>(
			Func<Task<TResult>, CancellationToken, TNewResult> continuation,
			TaskContinuationOptions options = TaskContinuationOptions.None)
		{
			var continuationTokenSource = new CancellationTokenSource();
			var token = continuationTokenSource.Token;
			var continuationTask = this.task.ContinueWith(t => continuation(t, token), token, options, TaskScheduler.Default);
			return this.Chain(new CancelableTask<TNewResult>(continuationTask, continuationTokenSource));
		}

		public CancelableTask<TNewResult> ContinueWith<TNewResult>(
			Func<Task<TResult>, TNewResult> continuation,
			TaskContinuationOptions options = TaskContinuationOptions.None)
		{
			return this.ContinueWith((t, ct) => continuation(t), options);
		}

		internal CancelableTask<TNewResult> Chain<TNewResult>(CancelableTask<TNewResult> next)
		{
			next.Canceled += (sender, args) => this.Cancel();
			return next;
		}
	}

	public static class CancelableTaskExtensions
	{
		/// <summary>
		/// The task that the continuation returned; canceling it cancels the whole chain.
		/// </summary>
		public static CancelableTask<TResult> Unwrap<TResult>(this CancelableTask<Task<TResult>> task)
		{
			return task.Chain(new CancelableTask<TResult>(task.Task.Unwrap(), new CancellationTokenSource()));
		}
	}
}
