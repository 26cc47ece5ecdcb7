using System;
using System.Threading;
using Jalvivex.Common.Threading.Dispatcher;

namespace Jalvivex.Common.Threading.TimerThread
{
	/// <summary>
	/// Raises Tick at a fixed interval on a dedicated dispatcher thread. A tick is skipped while the
	/// thread still has queued work, so slow handlers do not pile up ticks.
	/// </summary>
	public class DispatcherThreadTimer : IDisposable
	{
		private readonly SynchronizedDispatcherThread thread;
		private readonly Timer timer;

		public DispatcherThreadTimer(TimeSpan interval, ApartmentState threadApartmentState, string threadName, bool isBackground = true)
		{
			this.thread = new SynchronizedDispatcherThread(threadApartmentState, threadName, isBackground);
			this.timer = new Timer(this.OnTimer, null, interval, interval);
		}

		public event EventHandler Tick;

		private void OnTimer(object state)
		{
			if (this.thread.QueueLength == 0 && !this.thread.ShutdownRequested)
				this.thread.BeginInvoke(new Action(() => this.Tick?.Invoke(this, EventArgs.Empty)), null);
		}

		public void Dispose()
		{
			this.timer.Dispose();
			this.thread.Dispose();
		}
	}
}
