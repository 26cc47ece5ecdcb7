using System;
using System.Threading;
using System.Threading.Tasks;

namespace Jalvivex.Common.Threading.Tasks
{
	public static class TaskFactory
	{
		public static Task<TResult> FromResult<TResult>(TResult result)
		{
			return Task.FromResult(result);
		}

		/// <summary>
		/// The task's own result when it completes within the timeout, else the default value.
		/// </summary>
		public static Task<TResult> TimeoutAfter<TResult>(Task<TResult> task, int millisecondsTimeout, TResult defaultValue)
		{
			return Task.WhenAny(task, Task.Delay(millisecondsTimeout)).ContinueWith(
				finished => finished.Result == task && task.Status == TaskStatus.RanToCompletion ? task.Result : defaultValue,
				TaskContinuationOptions.ExecuteSynchronously);
		}
	}

	public static class TimerTask
	{
		/// <summary>
		/// Completes after the delay, or ends canceled when the token is canceled first.
		/// </summary>
		public static Task Delay(TimeSpan delay, CancellationToken token)
		{
			return Task.Delay(delay, token);
		}
	}
}
