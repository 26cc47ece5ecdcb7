/*
 * Adapts a SocketSlim ISocketChannel to the IChannel contract; the subclass supplies the socket
 * channel through SetSocketChannel. Send-queue settings are kept in fields and also pushed to the
 * attached channel, so they can be set before or after attaching. Received bytes are re-raised as
 * MessageReceived, while close and error events go to abstract handlers. The statistics read the
 * channel's SettingsAndStats and return 0 while no channel is attached.
 */
using System;
using System.Net;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using SocketSlim;
using SocketSlim.ChannelWrapper;
using SocketSlim.Client;
using ChannelState = Jalvivex.Common.Transport.Interface.ChannelState;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	/// <summary>
	/// Base-class for Channel implementations that require a SocketChannel-interface.
	/// </summary>
	public abstract class SocketChannelWrapper : IChannel, IDisposable, IReceiveQueueSettingsProvider, ISendQueueSettingsProvider
	{
		/// <summary>
		/// 16 × 1024 × 1024 = 16 MiB.
		/// </summary>
		public const long DefaultMaxIncomingMessageLength = 16*1024*1024;
		private long maxIncomingMessageLength = DefaultMaxIncomingMessageLength;
		/// <summary>
		/// Int32.MaxValue as the default send-queue limit.
		/// </summary>
		private int maxSendQueueLength = Int32.MaxValue;
		private SendQueueOverflowBehavior sendQueueOverflowBehavior;
		private SocketSlim.ChannelWrapper.ISocketChannel socketChannel;

		public virtual string Ip
		{
			// Needs an attached channel and an IPEndPoint remote end point; without a channel this
			// dereferences null.
			get { return ((IPEndPoint) socketChannel.RemoteEndPoint).Address.ToString(); }
		}

		public virtual int Port
		{
			get { return ((IPEndPoint) socketChannel.RemoteEndPoint).Port; }
		}

		public virtual void Close()
		{
			// Does nothing before a channel is attached; Dispose relies on this.
			if (socketChannel != null)
				socketChannel.Close();
		}

		public virtual void Send(byte[] msg)
		{
			if (socketChannel == null)
				throw new InvalidOperationException(
					"Can't send the data into socket which isn't open");
			socketChannel.Send(msg);
		}

		/// <summary>
		/// The qosId is not used; both overloads end in the same socket send.
		/// </summary>
		public virtual void Send(byte[] msg, string qosId)
		{
			Send(msg);
		}

		public event HandleChannelMessageDelegate MessageReceived;

		protected virtual void RaiseMessageReceived(byte[] message)
		{
			HandleChannelMessageDelegate tempDelegate = MessageReceived;
			if (tempDelegate != null)
			{
				tempDelegate(this, message);
			}
		}

		public event HandleChannelStateChangeDelegate StateChanged;

		protected virtual void RaiseStateChanged(ChannelState prevstate, ChannelState curstate)
		{
			HandleChannelStateChangeDelegate tempDelegate = StateChanged;
			if (tempDelegate != null)
			{
				tempDelegate(this, prevstate, curstate);
			}
		}

		public int CurrentSendQueueLength
		{
			get
			{
				// Returns 0 with no channel attached, and so do the other statistics below.
				if (socketChannel != null) return socketChannel.SettingsAndStats.CurrentOutgoingQueueLength;
				return 0;
			}
		}

		public long CurrentSendQueueSize
		{
			get { return socketChannel != null ? socketChannel.SettingsAndStats.CurrentOutgoingQueueSize : 0; }
		}

		public int PeakSendQueueLength
		{
			get
			{
				if (socketChannel != null) return socketChannel.SettingsAndStats.PeakOutgoingQueueLength;
				return 0;
			}
		}

		public long BytesSent
		{
			get { return socketChannel != null ? socketChannel.SettingsAndStats.SentByteCount : 0; }
		}

		public virtual long BytesReceived
		{
			get
			{
				if (socketChannel != null) return socketChannel.SettingsAndStats.ReceivedByteCount;
				return 0;
			}
		}

		private static SocketSlim.ChannelWrapper.OutgoingQueueOverflowBehavior ConvertBehavior(SendQueueOverflowBehavior behavior)
		{
			// The cast maps by numeric value, so the two overflow enums must have matching
			// members.
			return (SocketSlim.ChannelWrapper.OutgoingQueueOverflowBehavior)behavior;
		}

		[Obsolete("Not implemented or used anywhere")]
		public int MaxReceiveQueueLength { get; set; }

		public long MaxIncomingMessageLength
		{
			// Only stored here; unlike the send-queue settings, SetSocketChannel does not forward
			// it to the channel.
			get { return maxIncomingMessageLength; }
			set { maxIncomingMessageLength = value; }
		}

		[Obsolete("Not implemented or used anywhere")]
		public ReceiveQueueOverflowBehavior ReceiveQueueOverflowBehavior { get; set; }

		public int MaxSendQueueLength
		{
			get { return maxSendQueueLength; }
			set
			{
				// Writes the live channel and the field. The field is what SetSocketChannel
				// applies to a channel attached later.
				if (socketChannel != null)
					socketChannel.SettingsAndStats.MaxOutgoingQueueLength = value;

				maxSendQueueLength = value;
			}
		}

		public SendQueueOverflowBehavior SendQueueOverflowBehavior
		{
			get { return sendQueueOverflowBehavior; }
			set
			{
				if (socketChannel != null)
					socketChannel.SettingsAndStats.OutgoingQueueOverflowBehavior = ConvertBehavior(value);

				sendQueueOverflowBehavior = value;
			}
		}

		/// <summary>
		/// Rejects null, then moves the three event subscriptions from any previous channel to the
		/// new one so the old channel's events stop arriving. Finally it applies the stored
		/// send-queue limit and overflow behavior to the new channel.
		/// </summary>
		protected virtual void SetSocketChannel(SocketSlim.ChannelWrapper.ISocketChannel newChannel)
		{
			if (newChannel == null)
				throw new ArgumentNullException("newChannel");

			if (socketChannel != null)
			{
				socketChannel.BytesReceived -= OnSocketChannelBytesReceived;
				socketChannel.Closed -= OnSocketChannelClosed;
				socketChannel.Error -= OnSocketChannelError;
			}

			socketChannel = newChannel;
			socketChannel.BytesReceived += OnSocketChannelBytesReceived;
			socketChannel.Closed += OnSocketChannelClosed;
			socketChannel.Error += OnSocketChannelError;
			socketChannel.SettingsAndStats.MaxOutgoingQueueLength = maxSendQueueLength;
			socketChannel.SettingsAndStats.OutgoingQueueOverflowBehavior = ConvertBehavior(sendQueueOverflowBehavior);
		}

		protected virtual void OnSocketChannelBytesReceived(ISocketChannel socket, byte[] message)
		{
			// Passes the received bytes on unchanged.
			RaiseMessageReceived(message);
		}

		protected abstract void OnSocketChannelClosed(object sender, EventArgs e);

		protected abstract void OnSocketChannelError(object sender, ExceptionEventArgs e);

		public virtual void Dispose()
		{
			Close();
		}

		public abstract ChannelState State { get; }

		public abstract int CurrentReceiveQueueLength { get; }

		public abstract long CurrentReceiveQueueSize { get; }

		public abstract int PeakReceiveQueueLength { get; }
	}
}
