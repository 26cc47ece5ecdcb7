using System.Threading;
using System.Threading.Tasks;

namespace Jalvivex.Common.Threading.Tasks
{
	/// <summary>
	/// Shares one task among many callers. Each proxy ends with the shared task, or as canceled
	/// when its own caller cancels it; with cancelWhenAllProxiesCanceled, the shared task is
	/// canceled once every proxy made so far has been canceled.
	/// </summary>
	public class MultipleReferenceCancelableTask<TResult>
	{
		private readonly CancelableTask<TResult> originalTask;
		private readonly bool cancelWhenAllProxiesCanceled;
		private readonly object sync = new object();
		private int liveProxies;

		public MultipleReferenceCancelableTask(CancelableTask<TResult> originalTask, bool cancelWhenAllProxiesCanceled)
		{
			this.originalTask = originalTask;
			this.cancelWhenAllProxiesCanceled = cancelWhenAllProxiesCanceled;
		}

		public CancelableTask<TResult> CreateProxy()
		{
			var completionSource = new TaskCompletionSource<TResult>();
			this.originalTask.Task.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					completionSource.TrySetException(t.Exception.InnerExceptions);
				}
				else if (t.IsCanceled)
				{
					completionSource.TrySetCanceled();
				}
				else
				{
					completionSource.TrySetResult(t.Result);
				}
			}, TaskContinuationOptions.ExecuteSynchronously);

			var proxy = new CancelableTask<TResult>(completionSource);
			lock (this.sync)
			{
				this.liveProxies++;
			}
			proxy.Canceled += (sender, args) => this.OnProxyCanceled();
			return proxy;
		}

		private void OnProxyCanceled()
		{
			bool cancelOriginal;
			lock (this.sync)
			{
				cancelOriginal = --this.liveProxies == 0 && this.cancelWhenAllProxiesCanceled;
			}
			if (cancelOriginal)
			{
				this.originalTask.Cancel();
			}
		}
	}
}
