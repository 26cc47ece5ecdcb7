/*
 * Client-side channel that connects out to a host and port and, unless told otherwise, reconnects
 * by itself whenever the connection drops. The client socket reports state changes and new
 * connections; each new connection is handed to the packet layer. A drop either restarts the
 * socket or is forwarded as a state change. Close marks the channel as not to be reconnected, Open
 * clears that mark, and Reconnect chains the two through a one-shot state handler.
 */
using System;
using System.Net.Sockets;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Interface;
using NLog;
using SocketSlim;
using SocketSlim.ChannelWrapper;
using SocketSlim.Client;
using ChannelState = Jalvivex.Common.Transport.Interface.ChannelState;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	public class NamedStandaloneSocketChannel : NamedSocketChannelWrapper, INamedStandaloneChannel
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		readonly IClientSocketSlimEx clientSocket;
		/// <summary>
		/// Set by Close and cleared by Open, so a drop after an explicit Close is reported rather
		/// than reconnected.
		/// </summary>
		bool dontReconnect;
		/// <summary>
		/// Makes Disconnected events raised while a reconnect's Open is running be ignored, so they
		/// do not start a nested reconnect.
		/// </summary>
		bool insideReconnect;
		/// <summary>
		/// Lets OnSocketChannelError skip the OperationAborted error that stopping the socket can
		/// produce.
		/// </summary>
		bool closeStarted;
		bool autoReconnect = true;

		public NamedStandaloneSocketChannel(int bufferSize = 8192, string name = "Undefined")
		{
			clientSocket = new ClientSocketSlimEx(bufferSize);
			Name = name;
			clientSocket.StateChanged += OnClientSocketStateChanged;
			clientSocket.Connected += OnClientSocketConnected;
		}

		void OnClientSocketStateChanged(object sender, StateChangedEventArgs<SocketSlim.ChannelState> e)
		{
			if (insideReconnect && e.NewState == SocketSlim.ChannelState.Disconnected)
				return;
			// While reconnecting, subscribers never see this Disconnected state; values are cast
			// between the two ChannelState enums by their numbers.
			if (e.NewState == SocketSlim.ChannelState.Disconnected && autoReconnect && !dontReconnect)
			{
				insideReconnect = true;
				try
				{
					Open();
				}
				finally
				{
					insideReconnect = false;
				}
				return;
			}
			RaiseStateChanged((ChannelState)e.OldState, (ChannelState)e.NewState);
		}

		void OnClientSocketConnected(object sender, ChannelEventArgs e)
		{
			// Each new connection resets the packet layer's tokenizer and queue through
			// SetSocketChannel.
			SetSocketChannel(e.Channel);
		}

		protected override void OnSocketChannelClosed(object sender, EventArgs e)
		{
			closeStarted = false;
		}

		protected override void OnSocketChannelError(object sender, ExceptionEventArgs e)
		{
			var socketException = e.Exception as SocketErrorException;
			if (closeStarted && socketException != null && socketException.SocketError == SocketError.OperationAborted)
				return;

			logger.Debug(e.Exception, "Error in standalone channel {0}", Name);
		}

		public override ChannelState State { get { return (ChannelState)clientSocket.State; } }

		public override void Close()
		{
			dontReconnect = true;
			closeStarted = true;
			clientSocket.Stop();
		}

		/// <inheritdoc cref="INamedStandaloneChannel" />
		public string ConnectHost
		{
			get { return clientSocket.Host; }
			// Trims whitespace around the host; null stays null.
			set { clientSocket.Host = value?.Trim(); }
		}

		/// <inheritdoc cref="INamedStandaloneChannel" />
		public int ConnectPort { get { return clientSocket.Port; } set { clientSocket.Port = value; } }

		public void SetUseBigEndian(bool useBigEndian)
		{
			UseBigEndian = useBigEndian;
		}

		public void Open()
		{
			dontReconnect = false;
			// When the socket is already connecting or connected, this only clears the
			// no-reconnect mark.
			if (clientSocket.State == SocketSlim.ChannelState.Disconnected)
				clientSocket.Start();
		}

		/// <seealso cref="INamedStandaloneChannel" />
		public void Reconnect()
		{
			if (State == ChannelState.Disconnected)
			{
				Open();
				return;
			}

			// Subscribed before Close so the Disconnected caused by Close is not missed; the
			// handler removes itself and calls Open, which also clears dontReconnect.
			EventHandler<StateChangedEventArgs<SocketSlim.ChannelState>> handler = null;
			handler = (s, e) =>
			{
				if (clientSocket.State != SocketSlim.ChannelState.Disconnected)
					return;

				clientSocket.StateChanged -= handler;
				Open();
			};

			clientSocket.StateChanged += handler;
			Close();
		}

		/// <inheritdoc cref="INamedStandaloneChannel" />
		public bool AutoReconnect { get { return autoReconnect; } set { autoReconnect = value; } }
	}
}
