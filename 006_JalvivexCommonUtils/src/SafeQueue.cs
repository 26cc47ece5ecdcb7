/*
 * Queue guarded by a SpinLock for use across threads. Producers call Enqueue. Dequeue swaps out
 * the whole backing queue and returns it, leaving an empty one, so items are drained as a batch.
 * EnqueueToTop puts items back ahead of whatever is already queued.
 */
using System.Collections.Generic;
using System.Threading;

namespace Jalvivex.Common.Utils
{
	public class SafeQueue<T>
	{
		private Queue<T> mainQueue = new Queue<T>();
		/// <summary>
		/// SpinLock is a struct, so this field must stay non-readonly and must not be copied;
		/// calling Enter on a copy would lock only the copy.
		/// </summary>
		private SpinLock spinlock;

		public int Count
		{
			get
			{
				var lockTaken = false;
				try
				{
					spinlock.Enter(ref lockTaken);

					return mainQueue.Count;
				}
				finally
				{
					if(lockTaken)
					{
						spinlock.Exit(false);
                    }
				}
			}
		}

		public void Enqueue(T item)
		{
			var lockTaken = false;
			try
			{
				spinlock.Enter(ref lockTaken);

				mainQueue.Enqueue(item);
			}
			finally
			{
				if(lockTaken)
				{
					spinlock.Exit(false);
				}
			}
		}

		/// <summary>
		/// This instance no longer references the returned queue, so the caller owns it and can
		/// read it without the lock.
		/// </summary>
		public Queue<T> Dequeue()
		{
			Queue<T> result;
			var lockTaken = false;
			try
			{
				spinlock.Enter(ref lockTaken);
				result = mainQueue;

				mainQueue = new Queue<T>();
			}
			finally
			{
				if(lockTaken)
				{
					spinlock.Exit(false);
				}
			}

			return result;
		}

		public void EnqueueToTop(IEnumerable<T> items)
		{
			// The new items are copied before the lock is taken, which keeps the spin short; if
			// [C, D] is queued, EnqueueToTop([A, B]) leaves [A, B, C, D].
			var newQueue = new Queue<T>();
			foreach (var item in items)
			{
				newQueue.Enqueue(item);
			}

			var lockTaken = false;
			try
			{
				spinlock.Enter(ref lockTaken);
				foreach (var item in mainQueue)
				{
					newQueue.Enqueue(item);
				}


				mainQueue = newQueue;
			}
			finally
			{
				if(lockTaken)
				{
					spinlock.Exit(false);
				}
			}
		}
	}
}
