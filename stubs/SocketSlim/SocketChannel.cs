// Stand-in for the SocketSlim library, which no registry serves: written from its callers in 005
// (Jalvivex.Common.Transport.Tcp.Modern). One connected TCP socket: an async receive loop and an
// outgoing queue sent in order by one task at a time.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SocketSlim.Client;

namespace SocketSlim.ChannelWrapper
{
	/// <summary>What Send does when the outgoing queue already holds MaxOutgoingQueueLength messages.
	/// 005 casts its SendQueueOverflowBehavior to this type, so the members keep its order.</summary>
	public enum OutgoingQueueOverflowBehavior
	{
		Ignore,
		DiscardSilently,
		DiscardException,
		RetireOldMessages,
		ClearQueue,
		CloseSocket
	}

	public delegate void BytesReceivedHandler(ISocketChannel channel, byte[] bytes);

	public interface ISocketChannel
	{
		EndPoint RemoteEndPoint { get; }
		ChannelSettingsAndStats SettingsAndStats { get; }
		void Send(byte[] data);
		void Close();
		event BytesReceivedHandler BytesReceived;
		event EventHandler Closed;
		event EventHandler<ExceptionEventArgs> Error;
	}

	public class ChannelEventArgs : EventArgs
	{
		public ChannelEventArgs(ISocketChannel channel)
		{
			Channel = channel;
		}

		public ISocketChannel Channel { get; private set; }
	}

	/// <summary>Outgoing queue settings and traffic counters of one channel. A length of 0 or less means no limit.</summary>
	public class ChannelSettingsAndStats
	{
		internal int queueLength, peakQueueLength;
		internal long queueSize, sent, received;

		public int MaxOutgoingQueueLength { get; set; } = int.MaxValue;
		public OutgoingQueueOverflowBehavior OutgoingQueueOverflowBehavior { get; set; }
		public int CurrentOutgoingQueueLength { get { return queueLength; } }
		public long CurrentOutgoingQueueSize { get { return Interlocked.Read(ref queueSize); } }
		public int PeakOutgoingQueueLength { get { return peakQueueLength; } }
		public long SentByteCount { get { return Interlocked.Read(ref sent); } }
		public long ReceivedByteCount { get { return Interlocked.Read(ref received); } }
	}

	internal class TcpSocketChannel : ISocketChannel
	{
		const string NotOpenMessage = "Can't send the data into socket which isn't open";
		const int MaxBufferSize = 1024 * 1024;

		readonly Socket socket;
		readonly int bufferSize;
		readonly bool growBuffer;
		readonly Queue<byte[]> queue = new Queue<byte[]>();
		readonly ChannelSettingsAndStats stats = new ChannelSettingsAndStats();
		readonly EndPoint remoteEndPoint;
		bool sending, closed;

		public TcpSocketChannel(Socket socket, int bufferSize, bool growBuffer)
		{
			this.socket = socket;
			this.bufferSize = bufferSize > 0 ? bufferSize : 8192;
			this.growBuffer = growBuffer;
			socket.NoDelay = true;
			var ep = socket.RemoteEndPoint as IPEndPoint;
			// A dual-mode listener reports IPv4 peers as ::ffff:a.b.c.d; callers want the plain address.
			remoteEndPoint = ep != null && ep.Address.IsIPv4MappedToIPv6 ? new IPEndPoint(ep.Address.MapToIPv4(), ep.Port) : socket.RemoteEndPoint;
		}

		public EndPoint RemoteEndPoint { get { return remoteEndPoint; } }
		public ChannelSettingsAndStats SettingsAndStats { get { return stats; } }
		public event BytesReceivedHandler BytesReceived;
		public event EventHandler Closed;
		public event EventHandler<ExceptionEventArgs> Error;

		public void Send(byte[] data)
		{
			bool closeSocket = false, startSending = false;
			lock (queue)
			{
				if (closed)
					throw new InvalidOperationException(NotOpenMessage);
				var max = stats.MaxOutgoingQueueLength;
				if (max > 0 && queue.Count >= max)
					switch (stats.OutgoingQueueOverflowBehavior)
					{
						case OutgoingQueueOverflowBehavior.DiscardSilently:
							return;
						case OutgoingQueueOverflowBehavior.DiscardException:
							throw new InvalidOperationException("Outgoing queue is full (" + queue.Count + " messages)");
						case OutgoingQueueOverflowBehavior.RetireOldMessages:
							while (queue.Count >= max)
								stats.queueSize -= queue.Dequeue().Length;
							break;
						case OutgoingQueueOverflowBehavior.ClearQueue:
							queue.Clear();
							stats.queueSize = 0;
							break;
						case OutgoingQueueOverflowBehavior.CloseSocket:
							closeSocket = true;
							break;
					}
				if (!closeSocket)
				{
					queue.Enqueue(data);
					stats.queueSize += data.Length;
					stats.queueLength = queue.Count;
					if (queue.Count > stats.peakQueueLength)
						stats.peakQueueLength = queue.Count;
					startSending = !sending;
					sending = true;
				}
			}
			if (closeSocket)
				Close();
			else if (startSending)
				Task.Run(SendQueued);
		}

		async Task SendQueued()
		{
			try
			{
				while (true)
				{
					byte[] data;
					lock (queue)
					{
						if (closed || queue.Count == 0)
						{
							sending = false;
							return;
						}
						data = queue.Dequeue();
						stats.queueSize -= data.Length;
						stats.queueLength = queue.Count;
					}
					for (var offset = 0; offset < data.Length; )
						offset += await socket.SendAsync(new ArraySegment<byte>(data, offset, data.Length - offset), SocketFlags.None);
					Interlocked.Add(ref stats.sent, data.Length);
				}
			}
			catch (Exception e)
			{
				Fail(e);
			}
		}

		/// <summary>Called once the Connected handlers have subscribed; runs until the peer or Close ends the connection.</summary>
		internal async void StartReceiving()
		{
			var buffer = new byte[bufferSize];
			try
			{
				while (true)
				{
					var count = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
					if (count == 0)
						break;
					Interlocked.Add(ref stats.received, count);
					var bytes = new byte[count];
					Buffer.BlockCopy(buffer, 0, bytes, 0, count);
					try
					{
						var handler = BytesReceived;
						if (handler != null)
							handler(this, bytes);
					}
					catch (Exception e)
					{
						RaiseError(e);
					}
					// With buffer dynamics a read that filled the buffer doubles it for the next one.
					if (growBuffer && count == buffer.Length && buffer.Length < MaxBufferSize)
						buffer = new byte[buffer.Length * 2];
				}
			}
			catch (Exception e)
			{
				Fail(e);
			}
			Close();
		}

		void Fail(Exception e)
		{
			lock (queue)
				if (closed)
					return; // the aborted I/O of our own Close is no error
			RaiseError(SocketErrorException.Wrap(e));
			Close();
		}

		void RaiseError(Exception e)
		{
			var handler = Error;
			if (handler != null)
				handler(this, new ExceptionEventArgs(e));
		}

		/// <summary>Closes at once, dropping what is still queued; raises Closed once.</summary>
		public void Close()
		{
			lock (queue)
			{
				if (closed)
					return;
				closed = true;
				queue.Clear();
				stats.queueSize = 0;
				stats.queueLength = 0;
			}
			try
			{
				socket.Shutdown(SocketShutdown.Both);
			}
			catch (SocketException)
			{
			}
			socket.Close();
			var handler = Closed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
