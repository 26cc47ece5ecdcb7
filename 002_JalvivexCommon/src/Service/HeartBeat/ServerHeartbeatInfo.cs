/*
 * Tracks one server channel's outstanding heartbeat send times in a FIFO queue and sets
 * HeartbeatHasCome whenever a reply is checked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.Common.Service.HeartBeat
{
	public class ServerHeartbeatInfo
	{
		private readonly ConcurrentQueue<DateTime> timeQueue;
		private readonly string serverChannel;

		public ServerHeartbeatInfo(string serverChannel)
		{
			this.serverChannel = serverChannel;
			timeQueue = new ConcurrentQueue<DateTime>();
			// Starts set so that the watchdog's first tick doesn't flag a newly added channel.
			HeartbeatHasCome = new AutoResetEvent(true);
		}

		public AutoResetEvent HeartbeatHasCome { get; private set; }

		public bool IsFrom(IDictionary<string, string[]> headers)
		{
			return BusPredicates.IsFrom(headers, serverChannel);
		}

		public static DateTime Now()
		{
			return DateTime.UtcNow;
		}

		public DateTime GenerateCurrentDateTime()
		{
			var nowHeartBeat = Now();
			timeQueue.Enqueue(nowHeartBeat);
			return nowHeartBeat;
		}

		public int CheckReceived(DateTime time)
		{
			// Set before matching, so even an unmatched reply counts as a sign of life for the
			// watchdog.
			HeartbeatHasCome.Set();
			DateTime sentTime;
			if (!timeQueue.TryDequeue(out sentTime)) return -1;
			var result = sentTime.CompareTo(time);
			if (result == 0) return 0;
			// Older sent times are dropped as lost and counted through recursion. For example,
			// with a queue of 10:00,10:30 and a reply of 10:30, 10:00 is dequeued, the recursion
			// matches 10:30 and returns 0, and the result is 1.
			if (result < 0)
			{
				var recursionResult = CheckReceived(time);
				if (recursionResult == -1) return -1;
				return 1 + recursionResult;
			}
			// A reply older than the head also returns -1; entries dequeued on the way are not put
			// back.
			return -1;
		}
	}
}
