/*
 * Turns a socket's raw byte stream into whole messages and back, using a length prefix. Received
 * chunks go through a tokenizer, and complete messages land in a bounded queue. One receiving
 * thread at a time drains that queue and raises the message event for each message, outside the
 * lock. Sending prepends the length to the payload. The tokenizer and queue are rebuilt whenever a
 * new socket channel is attached, and this object is passed to both as their settings source.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using Jalvivex.Common.Transport.Tcp.Modern2.Util;
using NLog;
using SocketSlim.ChannelWrapper;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	public abstract class PacketSocketChannelWrapper : SocketChannelWrapper, IStreamTokenizerSettingsProvider
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		MessageQueue incomingMessages;

		StreamTokenizer tokenizer;

		/// <summary>
		/// True while some thread is draining the queue; it is set and cleared only under the queue
		/// lock, so at most one drain runs.
		/// </summary>
		bool processingIncomingMessages;

		int rcvQueueSize;

		int peakQueueLength = 0;

		long bytesReceived;

		protected override void SetSocketChannel(ISocketChannel newChannel)
		{
			// Created fresh for each connection, so a partial frame or queued messages from an
			// earlier socket are not carried over; created before the base call so they exist once
			// bytes arrive.
			tokenizer = new StreamTokenizer(this);
			incomingMessages = new MessageQueue(new ReceiveQueueSettingsProvider(this));
			base.SetSocketChannel(newChannel);
		}

		public bool UseBigEndian { get; protected set; }

		protected override void OnSocketChannelBytesReceived(ISocketChannel socket, byte[] message)
		{
			bytesReceived += message.Length;

			var invokeMessagesHandler = false;
			try
			{
				foreach (var msg in tokenizer.Parse(message, message.Length))
				{
					lock (incomingMessages)
					{
						// When the queue is full, the message is dropped unless the behavior says
						// to close the connection. After closing, the messages already queued are
						// still drained below, which also clears processingIncomingMessages.
						if (!incomingMessages.Enqueue(msg))
							if (ReceiveQueueOverflowBehavior == ReceiveQueueOverflowBehavior.CloseSocket)
							{
								Close();
								break;
							}

						// Only the call that sets the flag drains, after parsing its whole chunk;
						// concurrent calls just enqueue and leave their messages to that drain.
						if (!invokeMessagesHandler && !processingIncomingMessages)
						{
							invokeMessagesHandler = true;
							processingIncomingMessages = true;
						}
					}
					Interlocked.Add(ref rcvQueueSize, msg.Length);
					var queueLength = incomingMessages.Count;
					if (queueLength > peakQueueLength)
						peakQueueLength = queueLength;
				}
			}
			catch (InvalidDataException e)
			{
				logger.Warn(e, "Stream tokenization problem");
				// A malformed frame closes the connection; messages parsed before it are still
				// delivered below.
				Close();
			}


			if (invokeMessagesHandler)
				InvokeMessagesHandler();
		}

		void InvokeMessagesHandler()
		{
			while (true)
			{
				byte[] request;
				lock (incomingMessages)
				{
					// Null means the queue is empty; the flag is cleared under the same lock the
					// enqueue side checks, so a message enqueued after this starts a new drain.
					request = incomingMessages.Dequeue();
					if (request == null)
					{
						processingIncomingMessages = false;
						break;
					}
				}
				Interlocked.Add(ref rcvQueueSize, -request.Length);
				try
				{
					RaiseMessageReceived(request);
				}
				catch (Exception e)
				{
					logger.Error(e, "Failed when received message of {0} bytes length", request.Length);
					// The loop keeps draining, so the flag stays set and no other receiver starts
					// a second drain.
				}
			}
		}

		public override void Send(byte[] msg)
		{
			// Four-byte length in host byte order, reversed for big-endian: a 5-byte message on a
			// little-endian host goes out as 00 00 00 05 followed by the 5 bytes, 9 bytes in
			// total.
			var lengthBytes = BitConverter.GetBytes(msg.Length);
			if (UseBigEndian)
				lengthBytes = lengthBytes.Reverse().ToArray();

			var data = new byte[lengthBytes.Length + msg.Length];
			Buffer.BlockCopy(lengthBytes, 0, data, 0, lengthBytes.Length);
			Buffer.BlockCopy(msg, 0, data, lengthBytes.Length, msg.Length);

			base.Send(data);
		}

		public long MaxMessageSize { get { return MaxIncomingMessageLength; } }

		public override int CurrentReceiveQueueLength
		{
			get
			{
				// Zero until the first socket channel is attached.
				if (incomingMessages == null)
					return 0;
				return incomingMessages.Count;
			}
		}

		public override long CurrentReceiveQueueSize
		{
			get { return rcvQueueSize; }
		}

		public override int PeakReceiveQueueLength { get { return peakQueueLength; } }

		public override long BytesReceived { get { return bytesReceived; } }
	}
}
