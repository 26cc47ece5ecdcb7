/*
 * Holds actions until SetReady is called, then runs them in arrival order and runs every later
 * action at once on the calling thread. The ready flag is checked again under the lock, so an
 * action submitted during the flush waits and then runs directly.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework {
	public class DelayedExecutionActionQueue {
		readonly object syncRoot = new object();
		Queue<Action> actions = new Queue<Action>();
		bool ready = false;

		public void PerformAction(Action action) {
			if (!ready) {
				lock (syncRoot) {
					if (!ready) {
						actions.Enqueue(action);
						return;
					}
				}
			}
			action();
		}

		public void SetReady() {
			if (ready) {
				return;
			}
			lock (syncRoot) {
				if (ready) {
					return;
				}
				while (actions.Count > 0) {
					actions.Dequeue()();
				}
				actions = null;
				ready = true;
			}
		}
	}
}
