/*
 * Checks cancellation and continuation of cancelable tasks. A task shared through proxies is
 * canceled only after each proxy cancels, a continuation converts a result, and TimeoutAfter
 * returns a fallback value when the task does not finish in time.
 */
using System.Threading.Tasks;
using Jalvivex.Common.Threading.Tasks;
using Xunit;
using TaskFactory = Jalvivex.Common.Threading.Tasks.TaskFactory;

namespace Jalvivex.Tests.Threading
{
	public class ThreadingTests
	{
		[Fact]
		public void SharedTaskIsCanceledOnlyWhenEveryProxyIsCanceled()
		{
			var source = new TaskCompletionSource<int>();
			var original = new CancelableTask<int>(source);
			var shared = new MultipleReferenceCancelableTask<int>(original, true);
			var first = shared.CreateProxy();
			var second = shared.CreateProxy();

			first.Cancel();
			Assert.True(first.Task.IsCanceled);
			Assert.False(original.IsCanceled);

			second.Cancel();
			Assert.True(original.IsCanceled);
			Assert.True(original.Task.IsCanceled);
		}

		[Fact]
		public void ContinuationConvertsTheResultAndTimeoutFallsBackToDefault()
		{
			var task = new CancelableTask<int>(ct => 20);
			// The continuation is attached before Start, so it sees the result 20 and yields 40.
			var converted = task.ContinueWith((t, ct) => t.Result * 2, TaskContinuationOptions.OnlyOnRanToCompletion);
			task.Start();
			Assert.Equal(40, converted.Task.Result);

			Assert.Equal(7, TaskFactory.TimeoutAfter(new TaskCompletionSource<int>().Task, 10, 7).Result);
			Assert.Equal(3, TaskFactory.TimeoutAfter(Task.FromResult(3), 1000, 7).Result);
		}
	}
}
