/*
 * Sends a heartbeat every 30 seconds over the bus to each registered server channel and checks
 * that replies echo the send times in order. Each channel has a ServerHeartbeatInfo that queues
 * its send times, and incoming HeartBeatMessages are matched against that queue to count lost
 * beats. A watchdog timer, started together with the send thread in Start, sends a
 * ReconnectChannelMessage to any channel that hasn't answered since the previous tick. A
 * DisconnectedMessage unregisters its channel, and Dispose stops the loop and unregisters every
 * channel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp.Messages;
using NLog;

namespace Jalvivex.Common.Service.HeartBeat
{
	public class HeartBeatService : IHeartBeatService, IMessageHandler<HeartBeatMessage>, IMessageHandler<DisconnectedMessage>, IDisposable
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private readonly ManualResetEvent isShutdown = new ManualResetEvent(false);
		private readonly ConcurrentDictionary<string, ServerHeartbeatInfo> infos = new ConcurrentDictionary<string, ServerHeartbeatInfo>();
		private readonly Thread hbThread;
		private readonly IBus bus;
		/// <summary>
		/// Fixed send interval; only the reconnect timeout comes from configuration.
		/// </summary>
		private readonly TimeSpan heartbeatsPeriod = TimeSpan.FromSeconds(30);
		private readonly TimeSpan waitBeforeReconnectIfNoHeartbeats;
		private Timer watchdog;

		public HeartBeatService(IBus bus, IHeartBeatConfig heartbeatConfig)
		{
			this.bus = bus;
			waitBeforeReconnectIfNoHeartbeats = heartbeatConfig.HeartbeatTimeout;
			hbThread = new Thread(SendHeartBeat)
			{
				Name = "HeartBeat service",
				IsBackground = true
			};
		}

		public void Start()
		{
			hbThread.Start();
			watchdog = new Timer(
				WatchdogCheck,
				null,
				waitBeforeReconnectIfNoHeartbeats,
				waitBeforeReconnectIfNoHeartbeats);
		}

		public void Dispose()
		{
			// The event is set first so the send loop exits at its next wait.
			isShutdown.Set();
			// The watchdog is null if Start was never called.
			watchdog?.Dispose();
			// The keys are copied to a list before any channel is removed.
			foreach (var info in new List<string>(infos.Keys))
			{
				RemoveServer(info);
			}
		}

		public void AddServer(string serverChannel)
		{
			var info = new ServerHeartbeatInfo(serverChannel);
			bool added;
			infos.GetOrAdd(
				serverChannel,
				s => info,
				out added);
			if (!added) return;
			// Both subscriptions use this channel's IsFrom predicate on the message headers, and
			// RemoveServer unsubscribes them with the same predicate.
			bus.Subscribe<HeartBeatMessage>(this, info.IsFrom);
			bus.Subscribe<DisconnectedMessage>(this, info.IsFrom);
		}

		public void RemoveServer(string serverChannel)
		{
			ServerHeartbeatInfo heartbeatInfo;
			if (!infos.TryRemove(serverChannel, out heartbeatInfo)) return;
			bus.Unsubscribe<DisconnectedMessage>(this, heartbeatInfo.IsFrom);
			bus.Unsubscribe<HeartBeatMessage>(this, heartbeatInfo.IsFrom);
		}

		private void SendHeartBeat()
		{
			// One round is sent at once, then one every 30 seconds; WaitOne returns true when
			// Dispose sets isShutdown, which ends the loop. Each send enqueues its timestamp in
			// the channel's info, which Handle later checks.
			do
			{
				logger.Debug("Sending heartbeats to {0}", string.Join(", ", infos.Select(info => info.Key)));
				// Enumerating the ConcurrentDictionary doesn't throw if channels are added or
				// removed meanwhile.
				foreach (var info in infos)
				{
					var message = new HeartBeatMessage
					{
						ClientDateTime = info.Value.GenerateCurrentDateTime()
					};
					bus.SendTo(message, info.Key);
				}
			} while (!isShutdown.WaitOne(heartbeatsPeriod));
		}

		private ServerHeartbeatInfo GetInfo(IDictionary<string, string[]> headers)
		{
			// After shutdown every incoming message is ignored, and Handle logs it as coming from
			// an unexpected server.
			if (isShutdown.WaitOne(TimeSpan.Zero)) return null;
			if (!headers.ContainsKey("from"))
			{
				logger.Warn("Got incoming message with no 'from' header");
				return null;
			}
			// Only the first value of the from header is used.
			var sender = headers["from"][0];
			ServerHeartbeatInfo heartbeatInfo;
			if (!infos.TryGetValue(sender, out heartbeatInfo))
				return null;
			return heartbeatInfo;
		}

		public void Handle(HeartBeatMessage message, IDictionary<string, string[]> headers)
		{
			if (logger.IsTraceEnabled)
			{
				logger.Trace("Got HeartBeatMessage from {0} with {1:g} delay (was sent at {2:HH:mm:ss.f})",
					BusPredicates.From(headers),
					ServerHeartbeatInfo.Now() - message.ClientDateTime,
					message.ClientDateTime.ToLocalTime());
			}
			var heartbeatInfo = GetInfo(headers);
			if (heartbeatInfo == null)
			{
				logger.Warn("Got heartbeat message from unexpected server");
				return;
			}
			var sender = headers["from"][0];
			// 0 means the echo matched the oldest outstanding send, n > 0 means n older sends were
			// passed over as lost, and -1 means no match. For example, a queue of t1,t2,t3 and a
			// reply of t3 gives 2.
			var differenceFromLast = heartbeatInfo.CheckReceived(message.ClientDateTime);
			if (differenceFromLast == 0) return;
			if (differenceFromLast == -1)
			{
				logger.Error("Heartbeat from {0} did not match any existing heartbeats sent", sender);
				return;
			}
			logger.Warn("Lost {0} heartbeats on the channel {1}", differenceFromLast, sender);
		}

		private void WatchdogCheck(object state)
		{
			foreach (var value in infos)
			{
				// HeartbeatHasCome is an AutoResetEvent, so a zero-timeout WaitOne both tests it
				// and clears it. With a 10 s timeout, silence is reported 10 to 20 s after the
				// last heartbeat.
				if (!value.Value.HeartbeatHasCome.WaitOne(TimeSpan.Zero))
				{
					logger.Warn("Last heartbeat from {0} was more than {1:c} ago. Initialize reconnection", value.Key, waitBeforeReconnectIfNoHeartbeats);
					// A reconnect is requested again on every tick for as long as the silence
					// lasts.
					bus.SendTo(new ReconnectChannelMessage(), value.Key);
				}
			}
		}

		public void Handle(DisconnectedMessage message, IDictionary<string, string[]> headers)
		{
			// The channel comes from the message body, not from the from header.
			RemoveServer(message.ChannelName);
		}
	}
}
