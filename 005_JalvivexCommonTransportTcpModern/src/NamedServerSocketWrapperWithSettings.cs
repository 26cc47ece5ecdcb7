/*
 * Server wrapper whose port and send-queue limits come from a settings reader instead of its own
 * fields, and which drops connections that stay unnamed too long. The constructor vetoes port
 * changes while the server is listening. Starting to listen launches a self-rescheduling check
 * that runs about once a second and closes prefix-named connections older than the configured
 * limit; stopping cancels the check. Each accepted channel receives the current queue and message
 * limits when it is wrapped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using Jalvivex.Common.Transport.Tcp.Modern2.Util;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Config.Reader;
using NLog;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	public class NamedServerSocketWrapperWithSettings : NamedServerSocketWrapper
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private readonly IServerSettingsReader settings;
		private CancellationTokenSource unknownConnectionCheckTokenSource;

		public NamedServerSocketWrapperWithSettings(IServerSettingsReader settings, string defaultPrefix = "Unknown#")
			: base(defaultPrefix)
		{
			this.settings = settings;
			// Vetoes only a real port change while Listening: with port 5000 in use, setting 5000
			// again passes and setting 5001 is rejected with a reason; a change from null to null
			// is ignored.
			settings.PropertyChangingEx += (sender, e) =>
				{
					if (e.PropertyName == Property.NameOf((IServerSettingsReader s) => s.ListenPort))
					{
						if (e.OldValue != null || e.NewValue != null)
						{
							if (e.OldValue == null || !e.OldValue.Equals(e.NewValue))
							{
								if (State == ChannelManagerState.Listening)
								{
									e.AllowChange = false;
									e.RejectReason = "Cannot change Port while listening";
								}
							}
						}
					}
				};
		}

		public override void StartListening()
		{
			base.StartListening();

			// A zero KickUnknownAfter turns the kicking off.
			if (settings != null && settings.KickUnknownAfter != TimeSpan.Zero)
			{
				unknownConnectionCheckTokenSource = new CancellationTokenSource();
				Task.Factory.StartNew(CheckUnknownConnections);
			}
		}

		public override void StopListening()
		{
			// Cancelling stops the chain of delayed checks; a check that starts after this sees
			// the null field and returns.
			if (unknownConnectionCheckTokenSource != null)
			{
				unknownConnectionCheckTokenSource.Cancel();
				unknownConnectionCheckTokenSource = null;
			}

			base.StopListening();
		}

		void CheckUnknownConnections()
		{
			if (unknownConnectionCheckTokenSource == null)
			{
				logger.Info("Stopped unknown connections checking because listener stopped");
				return;
			}

			var token = unknownConnectionCheckTokenSource.Token;
			// If the token was cancelled between scheduling and running, this throws
			// OperationCanceledException and ends the task.
			token.ThrowIfCancellationRequested();

			try
			{
				var now = DateTime.UtcNow;

				foreach (NamedSocketChannel conn in UnknownConnections)
				{
					// Age is measured from the channel's creation, not from its last received
					// bytes: with a KickUnknownAfter of 30 seconds, an unnamed connection is
					// closed on the first check after it passes 30 seconds, whatever it has sent.
					var silenceInterval = now - conn.CreationTime;
					if (silenceInterval <= settings.KickUnknownAfter) continue;
					logger.Info("Kicking silent connection {0} ip {1}", conn.Name, conn.Ip);
					conn.Close();
				}
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed, so a failed close does not stop the
				// rescheduling below.
				logger.Warn(e, "error while checking silent connections");
			}

			// Runs again after one second only if the delay completed normally; cancelling the
			// token skips the continuation and ends the loop.
			TimerTask.Delay(TimeSpan.FromSeconds(1), token)
				.ContinueWith(t => CheckUnknownConnections(),
							token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);
		}

		/// <summary>
		/// When settings are present the value lives in the settings object, so the constructor's
		/// port veto applies to this setter as well.
		/// </summary>
		public override int ListenPort
		{
			get
			{
				if (settings == null)
					return base.ListenPort;
				return settings.ListenPort;
			}
			set
			{
				if (settings != null)
					settings.ListenPort = value;
				else
					base.ListenPort = value;
			}
		}

		public override SendQueueOverflowBehavior SendQueueOverflowBehavior
		{
			get
			{
				if (settings == null)
					return base.SendQueueOverflowBehavior;
				return settings.OverfullBehavior.Translate();
			}
			set
			{
				if (settings != null)
					settings.OverfullBehavior = value.Translate();
				else
					base.SendQueueOverflowBehavior = value;
			}
		}

		public override int MaxSendQueueLength
		{
			get
			{
				if (settings == null)
					return base.MaxSendQueueLength;
				return settings.MaxOutgoingQueueLength;
			}
			set
			{
				if (settings != null)
					settings.MaxOutgoingQueueLength = value;
				else
					base.MaxSendQueueLength = value;
			}
		}

		protected override NamedSocketChannel WrapChannel(SocketSlim.ChannelWrapper.ISocketChannel socketChannel)
		{
			// The limits are copied onto the channel once, at this point, and are read through the
			// overridden properties, so settings-backed values apply.
			var channel = base.WrapChannel(socketChannel);
			channel.MaxSendQueueLength = MaxSendQueueLength;
			channel.MaxReceiveQueueLength = MaxReceiveQueueLength;
			channel.MaxIncomingMessageLength = MaxIncomingMessageLength;
			channel.ReceiveQueueOverflowBehavior = ReceiveQueueOverflowBehavior;
			channel.SendQueueOverflowBehavior = SendQueueOverflowBehavior;
			return channel;
		}
	}
}
