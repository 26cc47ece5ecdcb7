using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Jalvivex.Common.Threading.Timeouts
{
	/// <summary>
	/// Runs each requested timeout's handler once on a thread pool timer, unless it is cancelled
	/// first.
	/// </summary>
	public class TimeoutProvider : ITimeoutProvider
	{
		private readonly ConcurrentDictionary<Guid, Timer> timers = new ConcurrentDictionary<Guid, Timer>();

		/// <summary>
		/// False when the id is unknown or its timeout has already fired.
		/// </summary>
		public bool CancelTimeout(Guid timeoutId)
		{
			if (!this.timers.TryRemove(timeoutId, out var timer))
				return false;
			timer.Dispose();
			return true;
		}

		/// <summary>
		/// False when a timeout with the same id is still pending.
		/// </summary>
		public bool RequestTimeout(Guid timeoutId, TimeSpan timeout, Action<Guid> timeoutHandler)
		{
			var timer = new Timer(_ =>
			{
				// Whoever removes the entry first wins, so a cancelled timeout never fires.
				if (this.timers.TryRemove(timeoutId, out var fired))
				{
					fired.Dispose();
					timeoutHandler(timeoutId);
				}
			});
			if (!this.timers.TryAdd(timeoutId, timer))
			{
				timer.Dispose();
				return false;
			}
			timer.Change(timeout, Timeout.InfiniteTimeSpan);
			return true;
		}
	}
}
