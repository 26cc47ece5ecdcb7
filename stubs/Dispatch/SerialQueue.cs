// Stand-in for the Dispatch library, which no registry serves, written from the calls in this
// repository: a queue that runs its work items one at a time, in the order they were queued.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Dispatch
{
	[Flags]
	public enum SerialQueueFeatures
	{
		None = 0,
		RecursiveSyncDispatch = 1
	}

	public class SerialQueue
	{
		private readonly Queue<Action> queue = new Queue<Action>();
		private readonly string name;
		private bool running;

		public SerialQueue(string name, SerialQueueFeatures features = SerialQueueFeatures.None)
		{
			this.name = name;
		}

		/// <summary>Queues the action and returns at once; it runs on a pool thread after all earlier ones.</summary>
		public void DispatchAsync(Action action)
		{
			lock (queue)
			{
				queue.Enqueue(action);
				if (running) return;
				running = true;
			}
			ThreadPool.UnsafeQueueUserWorkItem(_ => Drain(), null);
		}

		private void Drain()
		{
			while (true)
			{
				Action action;
				lock (queue)
				{
					if (queue.Count == 0)
					{
						running = false;
						return;
					}
					action = queue.Dequeue();
				}
				// A failing item is reported and the queue goes on with the next one.
				try { action(); }
				catch (Exception e) { Trace.TraceError("SerialQueue {0}: {1}", name, e); }
			}
		}
	}
}
