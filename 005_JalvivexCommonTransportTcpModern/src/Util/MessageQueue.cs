/*
 * A FIFO queue of byte-array messages with a limit and an overflow policy, both read from the
 * settings provider on every Enqueue, so provider changes take effect immediately. It also records
 * the highest length reached.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Common.Transport.Tcp.Modern2.Util
{
	public class MessageQueue
	{
		public MessageQueue(IMessageQueueSettingsProvider settingsProvider)
		{
			this.settingsProvider = settingsProvider;
		}

		public int Count
		{
			get { return queue.Count; }
		}

		public long Size
		{
			// Sums every message length on each read, in long so large totals do not overflow int.
			get { return queue.Sum(message => (long) message.Length); }
		}

		public int PeakLength
		{
			get { return peakLength; }
		}

		public byte[] Dequeue()
		{
			// An empty queue returns null instead of throwing.
			if (queue.Count <= 0) return null;

			return queue.Dequeue();
		}

		public byte[] Peek()
		{
			if (queue.Count <= 0) return null;

			return queue.Peek();
		}

		public void Clear()
		{
			queue.Clear();
		}

		public bool Enqueue(byte[] message)
		{
			var acceptedMessage = true;
			var dropMessage = false;
			// A MaximumSize of 0 or less means no limit.
			if (settingsProvider.MaximumSize > 0)
			{
				if (queue.Count >= settingsProvider.MaximumSize)
				{
					switch (settingsProvider.Behavior)
					{
						// Notify still adds the message and only returns false. For example, with
						// a limit of 3 and 3 queued, the queue grows to 4.
						case MessageQueueOverflowBehavior.Notify:
							acceptedMessage = false;
							break;
						// Drops the new message but still returns true.
						case MessageQueueOverflowBehavior.DiscardAdded:
							dropMessage = true;
							break;
						case MessageQueueOverflowBehavior.RetireOldMessages:
							// Removes the oldest messages until there is room for one more: with a
							// limit of 3 and 3 queued, one is removed and the new one makes 3
							// again.
							while (queue.Count >= settingsProvider.MaximumSize)
							{
								queue.Dequeue();
							}
							break;
						case MessageQueueOverflowBehavior.ClearQueue:
							queue.Clear();
							break;
						default:
							break;
					}
				}
			}
			if (!dropMessage)
			{
				queue.Enqueue(message);
				var queueLength = queue.Count;
				// The peak is updated only when a message was actually added.
				if (queueLength > peakLength) peakLength = queueLength;
			}
			return acceptedMessage;
		}

		private readonly IMessageQueueSettingsProvider settingsProvider;

		private int peakLength;
		private readonly Queue<byte[]> queue = new Queue<byte[]>();
	}
}
