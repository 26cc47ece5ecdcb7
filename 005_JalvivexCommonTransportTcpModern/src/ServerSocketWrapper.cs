/*
 * Runs a listening TCP server socket built on ServerSocketSlim and turns each accepted connection
 * into a channel produced by the subclass. StartListening only proceeds from the Disconnected
 * state, builds a new server socket from the current property values and starts it; StopListening
 * and Dispose stop it. Each socket's Connected events go to WrapChannel and then out through
 * ChannelOpened. Its state changes are cast to ChannelManagerState and re-raised through
 * StateChanged, and its errors go straight to the abstract OnServerSocketError.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using NLog;
using SocketSlim;
using SocketSlim.Client;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	/// <summary>
	/// Base class for TCP channel managers which handles the details of operating a server socket (using
	/// ServerSocketSlim) without tying its users to closely in one way or another, but rather forcing
	/// inheritors to adhear to certain functional guidelines like implementing the abstract WrapChannel-method.
	/// </summary>
	/// <typeparam name="TChannelWrapper">The type of the channel that this channel manager spawns.</typeparam>
	public abstract class ServerSocketWrapper<TChannelWrapper> : IChannelManager, IDisposable, IReceiveQueueSettingsProvider, ISendQueueSettingsProvider
		where TChannelWrapper : class, IChannel
	{
		protected ServerSocketWrapper()
		{
			// Defaults to the any-address on all interfaces: the IPv6 form when the OS supports
			// IPv6, else the IPv4 form. ListenIp or LocalEndPoint can replace it before
			// StartListening.
			listenIp = Socket.OSSupportsIPv6 ? "::" : "0.0.0.0";
		}

		/// <summary>
		/// Used both as the simultaneous-accept count and, plus ExtraWorkers, as the worker-thread
		/// cap; with the defaults that cap is 4076 + 20 = 4096. Like every setting here, it is read
		/// only in CreateServerSocket, so changes apply at the next StartListening.
		/// </summary>
		public int MaxSimultaneousConnections
		{
			get { return maxSimultaneousConnections; }
			set { maxSimultaneousConnections = value; }
		}

		public int MaxPendingConnections
		{
			get { return maxPendingConnections; }
			set { maxPendingConnections = value; }
		}

		public int ExtraWorkers
		{
			get { return extraWorkers; }
			set { extraWorkers = value; }
		}

		/// <summary>
		/// Passed as the socket's initial buffer size; the socket is created with buffer overflow
		/// dynamics enabled.
		/// </summary>
		public int SocketBufferLength
		{
			get { return socketBufferLength; }
			set { socketBufferLength = value; }
		}

		public int AccceptorCount
		{
			get { return acceptorCount; }
			set { acceptorCount = value; }
		}

		public void Dispose()
		{
			StopListening();
		}

		/// <summary>
		/// Reports Disconnected until the first StartListening creates the server socket. After that it
		/// forwards the socket's own state, including after StopListening.
		/// </summary>
		public ChannelManagerState State
		{
			get
			{
				if (serverSocket == null)
					return ChannelManagerState.Disconnected;
				// The cast maps by underlying numeric value, so ServerState and
				// ChannelManagerState members must line up.
				return (ChannelManagerState)serverSocket.State;
			}
		}

		public string ListenIp
		{
			get { return listenIp; }
			set { listenIp = value; }
		}

		public virtual int ListenPort { get; set; } 

		public IPEndPoint LocalEndPoint
		{
			// Parses ListenIp on every read, so a value that is not an IP address literal throws
			// FormatException here and in CreateServerSocket.
			get { return new IPEndPoint(IPAddress.Parse(ListenIp), ListenPort); }
			set
			{
				ListenIp = value.Address.ToString();
				ListenPort = value.Port;
			}
		}

		public int MaxReceiveQueueLength { get; set; }

		public long MaxIncomingMessageLength
		{
			get { return maxIncomingMessageLength; }
			set { maxIncomingMessageLength = value; }
		}

		public ReceiveQueueOverflowBehavior ReceiveQueueOverflowBehavior { get; set; }

		public virtual int MaxSendQueueLength { get; set; }

		public virtual SendQueueOverflowBehavior SendQueueOverflowBehavior { get; set; }

		/// <summary>
		/// Only a Disconnected manager may start. Each start builds a fresh ServerSocketSlim from the
		/// current property values, so settings changed while stopped take effect on the next
		/// start.
		/// </summary>
		public virtual void StartListening()
		{
			logger.Trace("ServerSocketWrapper Start");
			// The check goes through State. After a stop, a restart works only if the stopped
			// socket reports a state that casts to Disconnected.
			if (State != ChannelManagerState.Disconnected)
				throw new InvalidOperationException(
					"Can't start listening while socket already is listening");
			try
			{
				CreateServerSocket();
			}
			catch (Exception e)
			{
				logger.Error(e, "Error while starting ServerSocketWrapper");
				throw e;
			}
			logger.Info("Starting server socket on [{0}]:{1}",
			            serverSocket.ListenAddress, serverSocket.ListenPort);
			// Start is outside the try, so its exceptions reach the caller without the error log
			// above.
			serverSocket.Start();
		}

		public virtual void StopListening()
		{
			if (serverSocket == null)
			{
				return;
			}
			// The field is kept after stopping, so State keeps following the stopped socket.
			serverSocket.Stop();
		}

		public event HandleChannelManagerStateChangeDelegate StateChanged;

		protected virtual void RaiseStateChanged(ChannelManagerState prevstate, ChannelManagerState curstate)
		{
			// Copying the delegate first means a handler that unsubscribes between the null check
			// and the call cannot cause a null invocation.
			var tempDelegate = StateChanged;
			if (tempDelegate != null)
			{
				tempDelegate(this, prevstate, curstate);
			}
		}

		public event HandleNewChannelOpeningDelegate ChannelOpened;

		protected virtual void RaiseChannelOpened(TChannelWrapper newchannel)
		{
			var tempDelegate = ChannelOpened;
			if (tempDelegate != null)
			{
				tempDelegate(this, newchannel);
			}
		}

		private ServerSocketSlim serverSocket;
		private const int ExtraWorkersDefault = 20;
		private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
		private int maxSimultaneousConnections = 4076;
		private int maxPendingConnections = 128;
		private int extraWorkers = ExtraWorkersDefault;
		private int socketBufferLength = 8192;
		private int acceptorCount = 128;
		private long maxIncomingMessageLength = 16 * 1024 * 1024;
		private string listenIp;

		/// <summary>
		/// Called once for each accepted connection, on the socket's event; its result is what
		/// ChannelOpened announces.
		/// </summary>
		protected abstract TChannelWrapper WrapChannel(SocketSlim.ChannelWrapper.ISocketChannel socketChannel);
		protected abstract void OnServerSocketError(object sender, ExceptionEventArgs e);

		private void CreateServerSocket()
		{
			// Detaches the handlers from the previous socket so its late events no longer reach
			// this manager once the new socket replaces it.
			if (serverSocket != null)
			{
				serverSocket.Connected -= OnServerSocketConnected;
				serverSocket.Error -= OnServerSocketError;
				serverSocket.StateChanged -= OnServerSocketStateChanged;
			}
			serverSocket = new ServerSocketSlim(
				bufferOverflowDynamics: true,
				initialBufferSize: SocketBufferLength,
				simultaneousAccepts: MaxSimultaneousConnections,
				maxNbrOfWorkerThreads: MaxSimultaneousConnections + ExtraWorkers,
				nbrOfAcceptorThreads: AccceptorCount,
				maxPendingAcceptCount: MaxPendingConnections)
			              {
			              	ListenAddress = IPAddress.Parse(ListenIp),
			              	ListenPort = ListenPort
			              };
			serverSocket.Connected += OnServerSocketConnected;
			serverSocket.Error += OnServerSocketError;
			serverSocket.StateChanged += OnServerSocketStateChanged;
		}

		void OnServerSocketConnected(object sender, SocketSlim.ChannelWrapper.ChannelEventArgs e)
		{
			// The channel is wrapped before anyone is notified; an exception from WrapChannel
			// propagates into the socket's Connected event and ChannelOpened is not raised.
			var channel = WrapChannel(e.Channel);
			RaiseChannelOpened(channel);
		}

		void OnServerSocketStateChanged(object sender, StateChangedEventArgs<ServerState> e)
		{
			logger.Debug("{0} -> {1}", e.OldState, e.NewState);
			RaiseStateChanged((ChannelManagerState)e.OldState, (ChannelManagerState)e.NewState);
		}
	}
}
