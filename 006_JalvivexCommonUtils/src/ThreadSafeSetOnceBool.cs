/*
 * IsFirstCall swaps the flag atomically and returns true to only one caller for the life of the
 * object; reading it also sets the flag.
 */
using System.Threading;

namespace Jalvivex.Common.Utils
{
	public class ThreadSafeSetOnceBool
	{
		const int NotCalled = 0;
		const int Called = 1;
		private int state;

		public bool IsFirstCall =>
			Interlocked.Exchange(ref state, Called) == NotCalled;

		public bool WasCalled => state == Called;
	}
}
