/*
 * Runs an action on a dispatcher's thread. It runs directly when the caller is already on that
 * thread, and otherwise through a blocking Invoke with a timeout of 30 seconds unless one is
 * given. The result is false, and the action does not run, when the dispatcher's thread has ended.
 * True is returned whenever the thread is alive.
 */
using System;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Framework {

	public static class UIControlMultithreadingUpdates {

		public static bool ExecuteInUIThread(this Dispatcher dispatcher,
                                             Action action, TimeSpan timeout) {
			if (!dispatcher.Thread.IsAlive) {
				return false;
			}
			if (dispatcher.CheckAccess()) {
				action();
			} else {
				dispatcher.Invoke(action, timeout);
			}
			return true;
		}

		public static bool ExecuteInUIThread(this Dispatcher dispatcher,
											 Action action) {
			return dispatcher.ExecuteInUIThread(action, TimeSpan.FromSeconds(30));
		}

		public static bool ExecuteInUIThread(this DispatcherObject obj,
											 Action action) {
			return obj.Dispatcher.ExecuteInUIThread(action);
		}
	}
}
