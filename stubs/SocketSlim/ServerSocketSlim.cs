// Stand-in for the SocketSlim library, which no registry serves: written from its callers in 005
// (Jalvivex.Common.Transport.Tcp.Modern). TCP listener that hands every accepted connection out as a channel.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SocketSlim.ChannelWrapper;
using SocketSlim.Client;

namespace SocketSlim
{
	/// <summary>
	/// Start binds ListenAddress:ListenPort (an IPv6 address also takes IPv4 peers) and runs
	/// nbrOfAcceptorThreads accept loops. At most simultaneousAccepts connections are open at once;
	/// further peers wait in the backlog of maxPendingAcceptCount. Stop closes the listener only:
	/// accepted channels stay open until they are closed. maxNbrOfWorkerThreads is not needed,
	/// as all I/O here is asynchronous on the thread pool.
	/// </summary>
	public class ServerSocketSlim
	{
		readonly object sync = new object();
		readonly bool bufferOverflowDynamics;
		readonly int initialBufferSize, acceptors, backlog;
		readonly SemaphoreSlim connectionSlots;
		ServerState state;
		Socket listener;

		public ServerSocketSlim(bool bufferOverflowDynamics = true, int initialBufferSize = 8192, int simultaneousAccepts = 4096,
			int maxNbrOfWorkerThreads = 4096, int nbrOfAcceptorThreads = 1, int maxPendingAcceptCount = 128)
		{
			this.bufferOverflowDynamics = bufferOverflowDynamics;
			this.initialBufferSize = initialBufferSize;
			acceptors = Math.Max(1, nbrOfAcceptorThreads);
			backlog = maxPendingAcceptCount;
			connectionSlots = new SemaphoreSlim(Math.Max(1, simultaneousAccepts));
			ListenAddress = IPAddress.Any;
		}

		public IPAddress ListenAddress { get; set; }
		public int ListenPort { get; set; }
		public ServerState State { get { return state; } }
		public event EventHandler<StateChangedEventArgs<ServerState>> StateChanged;
		public event EventHandler<ChannelEventArgs> Connected;
		public event EventHandler<ExceptionEventArgs> Error;

		/// <summary>Throws when the address can't be bound, leaving the server Stopped.</summary>
		public void Start()
		{
			lock (sync)
			{
				if (state != ServerState.Stopped)
					throw new InvalidOperationException("Server socket is already started");
				state = ServerState.StartingUp;
			}
			Raise(ServerState.Stopped, ServerState.StartingUp);
			var socket = new Socket(ListenAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				if (ListenAddress.AddressFamily == AddressFamily.InterNetworkV6)
					socket.DualMode = true;
				socket.Bind(new IPEndPoint(ListenAddress, ListenPort));
				socket.Listen(backlog);
			}
			catch (Exception)
			{
				socket.Dispose();
				Move(ServerState.StartingUp, ServerState.Stopped);
				throw;
			}
			listener = socket;
			if (!Move(ServerState.StartingUp, ServerState.Listening))
				return;
			for (var i = 0; i < acceptors; i++)
				Task.Run(() => Accept(socket));
		}

		async Task Accept(Socket socket)
		{
			while (true)
			{
				await connectionSlots.WaitAsync();
				Socket client;
				try
				{
					client = await socket.AcceptAsync();
				}
				catch (Exception e)
				{
					connectionSlots.Release();
					if (listener != socket)
						return; // stopped
					RaiseError(SocketErrorException.Wrap(e));
					continue;
				}
				var channel = new TcpSocketChannel(client, initialBufferSize, bufferOverflowDynamics);
				channel.Closed += (s, e) => connectionSlots.Release();
				try
				{
					var handler = Connected;
					if (handler != null)
						handler(this, new ChannelEventArgs(channel));
					channel.StartReceiving();
				}
				catch (Exception e)
				{
					RaiseError(e);
					channel.Close();
				}
			}
		}

		public void Stop()
		{
			Socket socket;
			lock (sync)
			{
				if (state != ServerState.Listening)
					return;
				state = ServerState.ShuttingDown;
				socket = listener;
				listener = null;
			}
			Raise(ServerState.Listening, ServerState.ShuttingDown);
			socket.Close();
			Move(ServerState.ShuttingDown, ServerState.Stopped);
		}

		bool Move(ServerState from, ServerState to)
		{
			lock (sync)
			{
				if (state != from)
					return false;
				state = to;
			}
			Raise(from, to);
			return true;
		}

		void Raise(ServerState oldState, ServerState newState)
		{
			var handler = StateChanged;
			if (handler != null)
				handler(this, new StateChangedEventArgs<ServerState>(oldState, newState));
		}

		void RaiseError(Exception e)
		{
			var handler = Error;
			if (handler != null)
				handler(this, new ExceptionEventArgs(e));
		}
	}
}
