// Stand-in for the Dispatch library, which no registry serves, written from the calls in this
// repository: a queue that runs its work items one at a time, in the order they were queued.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Dispatch
{
	[Flags]
	public enum SerialQueueFeatures
	{
		None = 0,
		/// <summary>DispatchSync called from the queue's own work runs inline instead of deadlocking.</summary>
		RecursiveSyncDispatch = 1
	}

	public class SerialQueue
	{
		[ThreadStatic] private static SerialQueue current;
		private readonly Queue<Action> queue = new Queue<Action>();
		private readonly string name;
		private readonly SerialQueueFeatures features;
		private bool running;

		public SerialQueue(string name, SerialQueueFeatures features = SerialQueueFeatures.None)
		{
			this.name = name;
			this.features = features;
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

		/// <summary>Runs the action on the queue and waits for it.</summary>
		public void DispatchSync(Action action)
		{
			if (current == this)
			{
				if ((features & SerialQueueFeatures.RecursiveSyncDispatch) == 0)
					throw new InvalidOperationException($"DispatchSync on {name} from its own work would deadlock");
				action();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				DispatchAsync(() =>
				{
					try { action(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}

		private void Drain()
		{
			current = this;
			try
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
			finally
			{
				current = null;
			}
		}
	}
}
