// Stand-in for the SocketSlim library, which no registry serves: written from its callers in 005
// (Jalvivex.Common.Transport.Tcp.Modern). Outgoing TCP connection with start/stop and state events.
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SocketSlim.ChannelWrapper;

namespace SocketSlim.Client
{
	public interface IClientSocketSlimEx
	{
		string Host { get; set; }
		int Port { get; set; }
		ChannelState State { get; }
		void Start();
		void Stop();
		event EventHandler<StateChangedEventArgs<ChannelState>> StateChanged;
		event EventHandler<ChannelEventArgs> Connected;
	}

	/// <summary>
	/// Start goes Connecting and dials Host:Port; on success Connected hands out the channel, then the
	/// state turns Connected. A failed dial or a dropped connection ends in Disconnected; Stop gets
	/// there synchronously. A Start soon after a failed dial waits out RetryPause before dialing.
	/// </summary>
	public class ClientSocketSlimEx : IClientSocketSlimEx
	{
		static readonly TimeSpan RetryPause = TimeSpan.FromSeconds(1);

		readonly object sync = new object();
		readonly int bufferSize;
		ChannelState state;
		int generation; // bumped by Start and Stop; work of an older generation changes nothing
		TcpSocketChannel channel;
		CancellationTokenSource dialing;
		DateTime lastFailure = DateTime.MinValue;

		public ClientSocketSlimEx(int bufferSize = 8192)
		{
			this.bufferSize = bufferSize;
		}

		public string Host { get; set; }
		public int Port { get; set; }
		public ChannelState State { get { return state; } }
		public event EventHandler<StateChangedEventArgs<ChannelState>> StateChanged;
		public event EventHandler<ChannelEventArgs> Connected;

		public void Start()
		{
			int gen;
			var cts = new CancellationTokenSource();
			lock (sync)
			{
				if (state != ChannelState.Disconnected)
					throw new InvalidOperationException("Client socket is already started");
				gen = ++generation;
				dialing = cts;
			}
			// Dialing always runs on the pool, so Start returns in Connecting even when the dial fails at once.
			if (Move(gen, ChannelState.Connecting))
				Task.Run(() => Dial(gen, Host, Port, cts.Token));
		}

		async Task Dial(int gen, string host, int port, CancellationToken token)
		{
			var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
			try
			{
				var wait = lastFailure + RetryPause - DateTime.UtcNow;
				if (wait > TimeSpan.Zero)
					await Task.Delay(wait, token);
				await socket.ConnectAsync(host, port, token);
			}
			catch (Exception)
			{
				socket.Dispose();
				lock (sync)
					if (gen == generation)
						lastFailure = DateTime.UtcNow;
				Move(gen, ChannelState.Disconnected);
				return;
			}
			var ch = new TcpSocketChannel(socket, bufferSize, false);
			lock (sync)
			{
				if (gen != generation)
				{
					ch.Close();
					return;
				}
				channel = ch;
				dialing = null;
			}
			ch.Closed += (s, e) => Move(gen, ChannelState.Disconnected);
			var handler = Connected;
			if (handler != null)
				handler(this, new ChannelEventArgs(ch));
			if (Move(gen, ChannelState.Connected))
				ch.StartReceiving();
		}

		public void Stop()
		{
			int gen;
			TcpSocketChannel ch;
			CancellationTokenSource cts;
			lock (sync)
			{
				if (state == ChannelState.Disconnected)
					return;
				gen = ++generation;
				ch = channel;
				cts = dialing;
				channel = null;
				dialing = null;
			}
			Move(gen, ChannelState.Disconnecting);
			if (cts != null)
				cts.Cancel();
			if (ch != null)
				ch.Close();
			Move(gen, ChannelState.Disconnected);
		}

		/// <summary>Sets the state and raises StateChanged, unless a later Start or Stop took over.</summary>
		bool Move(int gen, ChannelState newState)
		{
			ChannelState oldState;
			lock (sync)
			{
				if (gen != generation || state == newState)
					return false;
				oldState = state;
				state = newState;
				if (newState == ChannelState.Disconnected)
					channel = null;
			}
			var handler = StateChanged;
			if (handler != null)
				handler(this, new StateChangedEventArgs<ChannelState>(oldState, newState));
			return true;
		}
	}
}
