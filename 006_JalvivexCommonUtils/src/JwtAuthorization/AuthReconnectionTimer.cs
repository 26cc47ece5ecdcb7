/*
 * Fires a callback periodically, ahead of token expiry. Set records the tick count when a request
 * goes out. Refresh takes the shorter of the two lifetimes, subtracts half the time elapsed since
 * Set, and creates or reschedules the timer so that this delay is both the first wait and the
 * period. Stop pauses the timer, and Dispose stops and releases it.
 */
using System;
using System.Threading;
using Jalvivex.Common.Utils.Environment;

namespace Jalvivex.Common.Utils.JwtAuthorization
{
	public class AuthReconnectionTimer : IDisposable
	{
		private readonly Action _callback;
		private int _sendMilliseconds;
		private System.Threading.Timer _timer;

		public AuthReconnectionTimer(Action callback)
		{
			_callback = callback;
		}

		public void Dispose()
		{
			Stop();
			_timer?.Dispose();
		}

		public void Stop()
		{
			_timer?.Change(Timeout.Infinite, Timeout.Infinite);
		}

		public void Refresh(int expiresIn, int refreshExpiresIn)
		{
			var delay = CalcDelayTime(expiresIn, refreshExpiresIn);
			if (_timer == null)
			{
				_timer = new System.Threading.Timer(TimerOperation, null, delay, delay);
			}
			else
			{
				_timer.Change(delay, delay);
			}
		}

		public void Set()
		{
			_sendMilliseconds = System.Environment.TickCount;
		}

		private TimeSpan CalcDelayTime(int expiresIn, int refreshExpiresIn)
		{
			var past = OperatingSystemEnvironment.GetTickCount32Past(_sendMilliseconds);
			// The elapsed value is treated as milliseconds and halved, in whole seconds rounded
			// up; if it is 3000 and the lifetimes are 300 and 1800, the delay is 300 - ceil(1.5) =
			// 298 s.
			var secondsRequestTimeExcluded = Math.Ceiling(past / 1000d / 2.0);
			return TimeSpan.FromSeconds(Math.Min(expiresIn, refreshExpiresIn) - secondsRequestTimeExcluded);
		}

		private void TimerOperation(object arg)
		{
			_callback();
		}
	}
}
