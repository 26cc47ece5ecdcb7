/*
 * Logs task outcomes with NLog and retries an async operation with delays that grow linearly.
 * LogResult attaches a continuation that logs a fault, a cancellation or a completion.
 * WithBackoffRetry calls the factory once for each attempt and logs it. After each failure it
 * waits StartBackoff plus 500 ms per earlier failure, capped at MaxBackoff.
 */
using NLog;
using System;
using System.Threading.Tasks;

namespace Jalvivex.Common.Utils
{
	public static class TaskUtils
	{
		/// <summary>
		/// Built with every setting null, so it allows int.MaxValue attempts, starts at 500 ms and
		/// is capped at 30 s.
		/// </summary>
		public static readonly BackoffRetrySpec DefaultBackoffRetrySpec = new BackoffRetrySpec(null, null, null);

		public static Task LogResult(this Task task, Logger logger, string name, string details)
		{
			// The continuation does not rethrow, so awaiting the task it returns succeeds even
			// when the original task failed; the original task must be awaited to see its
			// exception.
			return task.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					logger.Error(t.Exception, "Task {} failed. Details: {}", name, details);
				}
				else if (t.IsCanceled)
				{
					logger.Debug("Task {} canceled. Details: {}", name, details);
				}
				else
				{
					logger.Debug("Task {} completed. Details: {}", name, details);
				}
			});
		}

		public static async Task WithBackoffRetry(Func<Task> taskFactory, Logger logger, string name, BackoffRetrySpec retrySpec)
		{
			var waitIncrementor = TimeSpan.FromMilliseconds(500);
			var maxRetryAttempts = retrySpec.MaxRetryAttempts;

			// This makes maxRetryAttempts - 1 guarded attempts and then one unguarded final
			// attempt, whose exception reaches the caller; with 3 attempts, attempts 1 and 2 run
			// here, and with 1 or fewer only the final attempt runs.
			for (var i = 0; i < maxRetryAttempts - 1; i++)
			{
				try
				{
					var attempt = taskFactory();
					await attempt.LogResult(logger, name, $"Attempt {i + 1} of {maxRetryAttempts}").ConfigureAwait(false);
					// Awaiting the attempt rethrows its fault into the catch below, which also
					// catches a synchronous throw from taskFactory.
					await attempt.ConfigureAwait(false);
					return;
				}
				catch (Exception ex)
				{
					logger.Error(ex, "Task {} failed. Details: {}", name, $"Attempt {i + 1} of {maxRetryAttempts}");
				}

				// With the defaults, i = 0 waits 500 ms and i = 3 waits 2000 ms, and the wait
				// reaches the 30 s cap at i = 59.
				var backoffDelay = retrySpec.StartBackoff + TimeSpan.FromTicks(waitIncrementor.Ticks * i);
				await Task.Delay(backoffDelay > retrySpec.MaxBackoff ? retrySpec.MaxBackoff : backoffDelay).ConfigureAwait(false);
			}

			var lastAttempt = taskFactory();
			await lastAttempt.LogResult(logger, name, $"Last attempt to execute task").ConfigureAwait(false);
			await lastAttempt.ConfigureAwait(false);
		}

		public class BackoffRetrySpec
		{
			public readonly int MaxRetryAttempts;
			public readonly TimeSpan StartBackoff;
			public readonly TimeSpan MaxBackoff;
			public BackoffRetrySpec(int? maxRetryAttempts, TimeSpan? startBackoff, TimeSpan? maxBackoff)
			{
				MaxRetryAttempts = maxRetryAttempts ?? int.MaxValue;
				StartBackoff = startBackoff ?? TimeSpan.FromMilliseconds(500);
				MaxBackoff = maxBackoff ?? TimeSpan.FromSeconds(30);
			}
		}
	}
}
