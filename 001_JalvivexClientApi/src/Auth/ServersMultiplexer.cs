/*
 * Manages the client's connections to the servers it learns about after authentication: the
 * authentication server, a filter server, a messaging server, a metrics server, and pools of data
 * and execution servers. When the authentication connection reports LoggedIn, the code reads the
 * addresses it received, starts the filter, messaging and metrics connections, and sets a reset
 * event that WaitAllLoggedIn waits on. Data and execution connections are created later, when data
 * parameters or execution-server changes arrive. They are kept in two dictionaries keyed by server
 * login, and each connection needs a channel from the channels manager for its kind. Status events
 * from every connection pass through OnServerStatusChanged, which updates the heartbeat set and
 * the channels managers and re-raises them as ServerStatusChanged. Kick events are forwarded as
 * CurrentUserKicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi.ActivityLogger;
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Service.HeartBeat;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using NLog;

namespace Jalvivex.ClientApi.Auth
{
	public class ServersMultiplexer : IServersMultiplexor, IExecutionServerAvailabilityProvider, IDisposable
	{
		readonly IBus _bus;
		readonly IActivityLogWriter _activityLog;
		/// <summary>
		/// Built once in the constructor. Lookups use the indexer, so a Data or Execution event
		/// with no matching manager throws KeyNotFoundException.
		/// </summary>
		readonly IDictionary<MultiplexorTypes, IMultiplexorChannelsManager> _multiplexerTypeToChannelsManager;
		readonly IHeartBeatService _heartBeatService;
		readonly IJabberChannel _messagingServerConnectionManager;
		readonly IParametersProvider<ImmutableDataParameters> _dataParametersProvider;
		readonly IExecutionServerNamesProvider _executionServerNamesProvider;
		readonly ICurrentUserService _currentUserService;
		readonly ITradingModeIdentity _tradingModeIdentity;

		/// <summary>
		/// Both are created once in the constructor and reused on every authentication login; each
		/// login only resets their host and port before starting them again.
		/// </summary>
		readonly TokenClientToServerConnectionManager _filterServerConnectionManager;
		readonly TokenClientToServerConnectionManager _metricsServerConnectionManager;
		readonly BusAuthenticationService _authenticationService;

		/// <summary>
		/// Refreshed on each authentication login and read only inside that handler; no property
		/// exposes it.
		/// </summary>
		ReadOnlyServerInfo _metricsServerInfo;
		/// <summary>
		/// Starts unsignaled. It is set once the authentication connection is LoggedIn and the
		/// filter, messaging and metrics connections have been started, and reset on any other
		/// status. GetLoggedInWaiter gathers login tasks only after this is set.
		/// </summary>
		readonly ManualResetEvent _serversAreProvided = new ManualResetEvent(false);

		/// <summary>
		/// Maps a server login to the server info used to build its connection manager, paired with
		/// that manager. Every reader and writer locks on the dictionary object itself.
		/// </summary>
		readonly IDictionary<string, ConnectionManagerDescriptor>
			_dsLoginsToConnectionManagers = new Dictionary<string, ConnectionManagerDescriptor>();
		readonly IDictionary<string, ConnectionManagerDescriptor>
			_esLoginsToConnectionManagers = new Dictionary<string, ConnectionManagerDescriptor>();

		public ServersMultiplexer(IBus bus, IActivityLogWriter activityLog,
			IEnumerable<IMultiplexorChannelsManager> multiplexerChannelsManagers,
			BusAuthenticationService authenticationService, IHeartBeatService heartBeatService,
			IJabberChannel messagingServerConnectionManager,
			IParametersProvider<ImmutableDataParameters> dataParametersProvider,
			IExecutionServerNamesProvider executionServerNamesProvider,
			ICurrentUserService currentUserService,
			ITradingModeIdentity identity)
		{
			_bus = bus;
			_activityLog = activityLog;
			_authenticationService = authenticationService;
			// ToDictionary throws ArgumentException if two channels managers report the same
			// MultiplexorType, so exactly one manager per kind is expected.
			_multiplexerTypeToChannelsManager = multiplexerChannelsManagers.ToDictionary(x => x.MultiplexorType);

			_heartBeatService = heartBeatService;
			_messagingServerConnectionManager = messagingServerConnectionManager;
			_dataParametersProvider = dataParametersProvider;
			_executionServerNamesProvider = executionServerNamesProvider;
			_currentUserService = currentUserService;
			_tradingModeIdentity = identity;

			// Each handler attached here is detached again in Dispose.
			authenticationService.ServerManagerConnectionManager.StatusChanged += OnServerManagerStatusChanged;
			authenticationService.ServerManagerConnectionManager.CurrentUserKicked += OnUserKicked;
			authenticationService.StopOtherThanSm += StopOtherThanSmAsync;

			// The channel name passed here is the name their status events carry back into
			// OnServerStatusChanged.
			_filterServerConnectionManager = CreateConnectionManager("FilterServer");
			_metricsServerConnectionManager = CreateConnectionManager("MetricsServer");

			messagingServerConnectionManager.StatusChanged += OnServerStatusChanged;

			dataParametersProvider.ParametersChanged += OnDataParametersArrived;
			executionServerNamesProvider.ExecutionServerChanged += OnExecutionServerChanged;
		}

		static readonly Logger logger = LogManager.GetCurrentClassLogger();

		void OnExecutionServerChanged(object sender, ExecutionServerInfoArgs args)
		{
			logger.Debug("Updating info for {0}", args);

			// An override replaces the whole list with its single entry, for both the manager path
			// and the user path.
			var executionServerInfos = ExecutionServerOverride == null
				? _authenticationService.ServerManagerConnectionManager.ExecutionServerInfos
				: ((IReadOnlyList<ReadOnlyServerInfo>) new[] {ExecutionServerOverride});

			// Manager users connect to every execution server in the list and then detach this
			// handler, so later changes no longer reconnect. Other users connect only to the
			// server whose login matches args.ServerLogin.
			if (_currentUserService.IsManagerSync())
			{
				SetServerConnectionManagerAndConnect(executionServerInfos, _esLoginsToConnectionManagers, MultiplexorTypes.Execution);
				_executionServerNamesProvider.ExecutionServerChanged -= OnExecutionServerChanged;
			}
			else
			{
				var esLogin = args.ServerLogin;
				var info = executionServerInfos.FirstOrDefault(s => s.ServerLogin == esLogin);

				// An unknown login is logged, and existing execution connections are left as they
				// are.
				if (info == null)
				{
					logger.Warn("There is no server info in [{0}] for execution server from trading parameters {1}",
						executionServerInfos.SafeSurroundAndJoin(", ", "[", "]"), esLogin);
					return;
				}

				logger.Debug("Found exe server to connect to {0}", info);

				var connectionManager = GetOrAddConnectionManager(info, _esLoginsToConnectionManagers,
					_multiplexerTypeToChannelsManager[MultiplexorTypes.Execution]);

				// A null result means the channels manager refused a new channel, so nothing is
				// started.
				if (connectionManager == null)
				{
					return;
				}

				// A reused descriptor is reconnected here with the same info; a replaced one gets
				// its new manager started.
				SetAndConnect(connectionManager.ConnectionManager, info);

				logger.Debug("Exe server connection started for {0}", info);
			}
		}

		void OnDataParametersArrived(object sender, ParametersChangedEventArgs<ImmutableDataParameters> parametersChangedEventArgs)
		{
			IEnumerable<ReadOnlyServerInfo> servers;

			if (DataServerOverride != null)
			{
				servers = new[] {DataServerOverride};
			}
			else
			{
				servers = _authenticationService.ServerManagerConnectionManager.RecommendedDataServerInfos;
				// A null list becomes an empty one, so the connect loop logs that there are no
				// servers instead of throwing.
				if (servers == null)
				{
					logger.Error("No recommended dataServer infos defined");
					servers = new List<ReadOnlyServerInfo>();
				}
			}

			// This is the same split as for execution servers: manager users take every listed
			// server once and then stop listening.
			if (_currentUserService.IsManagerSync())
			{
				SetServerConnectionManagerAndConnect(servers, _dsLoginsToConnectionManagers, MultiplexorTypes.Data);
				_dataParametersProvider.ParametersChanged -= OnDataParametersArrived;
			}
			else
			{
				var dataServerFromParameters = parametersChangedEventArgs.Parameters.DataServer;

				// A named data server replaces the list with the entries from AllDataServerInfos
				// whose login matches, bypassing both the override and the recommended list. Where
				// is lazy, so the filter runs during the connect loop; with no match the loop sees
				// zero servers and logs an error.
				if (!string.IsNullOrEmpty(dataServerFromParameters))
				{
					servers = _authenticationService.ServerManagerConnectionManager.AllDataServerInfos;
					servers = servers.Where(info => info.ServerLogin == dataServerFromParameters);
				}

				SetServerConnectionManagerAndConnect(servers, _dsLoginsToConnectionManagers, MultiplexorTypes.Data);
			}
		}

		void SetServerConnectionManagerAndConnect(IEnumerable<ReadOnlyServerInfo> servers,
			IDictionary<string, ConnectionManagerDescriptor> serverConnectionManagers, MultiplexorTypes multiplexerType)
		{
			// i counts every server enumerated, including ones skipped for lack of a channel, so
			// the error below fires only for an empty sequence.
			var i = 0;
			foreach (var serverInfo in servers)
			{
				i++;
				var serverChannel = _multiplexerTypeToChannelsManager[multiplexerType];
				var connectionManager = GetOrAddConnectionManager(serverInfo, serverConnectionManagers, serverChannel);

				if (connectionManager == null)
				{
					continue;
				}

				SetAndConnect(connectionManager.ConnectionManager, serverInfo);
			}

			if (i == 0)
			{
				logger.Error("No {0} servers to connect to", multiplexerType);
			}
		}

		public event EventHandler<UserKickedEventArgs> CurrentUserKicked;

		/// <summary>
		/// Returns null on success, or a localized error. Only uri.Host is kept; the port always
		/// comes from the argument, so for input "host:9000" with port 8000 the connection uses
		/// 8000.
		/// </summary>
		public LocalizedString SetAuthenticationServer(string serverAddress, int port)
		{
			Uri uri;
			try
			{
				// The login form holds a bare host (e.g. 127.0.0.1); UriBuilder takes it as well as a full URI.
				uri = new UriBuilder(serverAddress).Uri;
			}
			catch (UriFormatException e)
			{
				logger.Warn(e, "Invalid web root URI: {0}", serverAddress.SafeSurround());
				return Strings.T("Invalid URI '{0}'", serverAddress);
			}
			var result = _authenticationService.ServerManagerConnectionManager.SetConnectHostAndPort(uri.Host, port);
			if (result != null)
			{
				return result;
			}
			// ServerManagerInfo is recorded only after the authentication connection manager has
			// accepted the host and port.
			ServerManagerInfo = new ReadOnlyServerInfo(uri.Host, port, false, null, null);
			return null;
		}

		void OnServerManagerStatusChanged(object sender, StatusChangedEventArgs args)
		{
			if (args.NewStatus == Common.Auth.ServerConnectionStatus.LoggedIn)
			{
				_activityLog.AddLogRecord("Logged to authentication service", LogMessageType.Empty);
				logger.Debug("Logged in to SM");
				// The authentication server joins the heartbeat set under the fixed name
				// "ServerManager" each time it logs in.
				_heartBeatService.AddServer("ServerManager");

				// Replaced on every login. If it becomes null, the filter connection is not
				// restarted, and the waiter below skips its login task.
				FilterServerInfo = _authenticationService.ServerManagerConnectionManager.FilterServerInfo;

				if (FilterServerInfo != null)
				{
					SetAndConnect(_filterServerConnectionManager, FilterServerInfo);
				}

				MessagingServerInfo = _authenticationService.ServerManagerConnectionManager.MessagingServerInfo;

				if (MessagingServerInfo != null)
				{
					// An already logged-in messaging connection is stopped first, so the restart
					// uses the new login and bearer token.
					if (_messagingServerConnectionManager.Status == Common.Auth.ServerConnectionStatus.LoggedIn)
					{
						_messagingServerConnectionManager.Stop();
					}
					_messagingServerConnectionManager.SetCredentials(_authenticationService.UncertainLogin, "Bearer " + _authenticationService.JwtToken, 
						MessagingServerInfo.Address, MessagingServerInfo.Port);
					_messagingServerConnectionManager.Start();
				}

				_metricsServerInfo = _authenticationService.ServerManagerConnectionManager.MetricsServer;

				if (_metricsServerInfo != null)
				{
					SetAndConnect(_metricsServerConnectionManager, _metricsServerInfo);
				}

				// This is set after the filter, messaging and metrics connections have been
				// started but before they log in. Their completion is awaited later through the
				// login tasks in GetLoggedInWaiter.
				_serversAreProvided.Set();
			}
			else
			{
				// Any status other than LoggedIn clears the event, so a later WaitAllLoggedIn
				// waits for the next login.
				_serversAreProvided.Reset();
			}

			// Stopping stops the dependent servers and is not forwarded as a status change. Every
			// other status is raised under the name "ServerManager".
			if (args.NewStatus == Common.Auth.ServerConnectionStatus.Stopping)
			{
				StopOtherThanSmAsync();
			}
			else
			{
				RaiseServerStatusChanged("ServerManager", args.NewStatus,
					ServerManagerInfo?.Capabilities, "ServerManager");
			}
		}

		/// <summary>
		/// A login whose stored info Equals the new info reuses its descriptor. Changed info
		/// disposes the old manager, removes the entry and destroys a channel before asking for a
		/// new one, which frees a channel slot. For example, if server "ds1" moves to a new port,
		/// its old manager is dropped and a fresh one is built. If CreateChannel then returns null,
		/// the method returns null and the login is left with no entry.
		/// </summary>
		ConnectionManagerDescriptor GetOrAddConnectionManager(ReadOnlyServerInfo newServer,
			IDictionary<string, ConnectionManagerDescriptor> currentServers, IMultiplexorChannelsManager channelsManager)
		{
			lock (currentServers)
			{
				var currentServerLogin = newServer.ServerLogin;

				if (currentServers.TryGetValue(currentServerLogin, out var currentServerConnectionInfo))
				{
					if (currentServerConnectionInfo.ServerInfo.Equals(newServer))
					{
						logger.Debug("Connection manager for {0} is reused", newServer.SafeSurround());
						return currentServerConnectionInfo;
					}
					// server exists but info was changed
					DestroyConnectionManager(currentServerConnectionInfo.ConnectionManager);
					currentServers.Remove(currentServerLogin);

					channelsManager.DestroyChannel(newServer);
				}
				else
				{
					logger.Debug("Connection manager for {0} is going to be created", newServer.SafeSurround());
				}

				var channelName = channelsManager.CreateChannel(newServer);

				if (channelName == null)
				{
					// if we didn't create the channel due to channel limit
					return null;
				}

				// The channel name returned by the channels manager becomes the connection
				// manager's channel, which OnServerStatusChanged later maps back to a kind.
				var connectionManager = CreateConnectionManager(channelName);

				var connectionManagerDescriptor = new ConnectionManagerDescriptor(newServer, connectionManager);

				currentServers.Add(currentServerLogin, connectionManagerDescriptor);

				return connectionManagerDescriptor;
			}
		}

		/// <summary>
		/// Every manager shares the bus, credentials proxy and trading-mode identity. Its status
		/// and kick events are routed here, and DestroyConnectionManager is what detaches them
		/// again.
		/// </summary>
		TokenClientToServerConnectionManager CreateConnectionManager(string channelName)
		{
			var connectionManager = new TokenClientToServerConnectionManager(_bus,
				_authenticationService.CredentialsProxy, channelName, _tradingModeIdentity);
			connectionManager.StatusChanged += OnServerStatusChanged;
			connectionManager.CurrentUserKicked += OnUserKicked;

			return connectionManager;
		}

		void DestroyConnectionManager(TokenClientToServerConnectionManager connectionManager)
		{
			logger.Debug("Destroying connection manager for {0}", connectionManager.ServerChannelName);
			// Handlers are detached before Dispose, so events raised while disposing are not
			// forwarded.
			connectionManager.StatusChanged -= OnServerStatusChanged;
			connectionManager.CurrentUserKicked -= OnUserKicked;

			connectionManager.Dispose();
		}

		#region IServerConnector

		public ReadOnlyServerInfo ServerManagerInfo { get; private set; }

		public ReadOnlyServerInfo FilterServerInfo { get; private set; }

		public ReadOnlyServerInfo MessagingServerInfo { get; private set; }

		public ServerConnectionStatus ServerManagerStatus => _authenticationService.ServerManagerConnectionManager.Status;

		public ServerConnectionStatus FilterServerStatus => _filterServerConnectionManager.Status;

		public LocalizedString ServerManagerFailDescription => _authenticationService.ServerManagerConnectionManager.FailDescription;

		/// <summary>
		/// Returns the first non-null fail description among data servers, in dictionary
		/// enumeration order. It returns null when no server has failed or no servers exist.
		/// </summary>
		public LocalizedString DataServerFailDescription
		{
			get
			{
				lock (_dsLoginsToConnectionManagers)
				{
					// ToList takes a snapshot under the dictionary lock, so the helper works on a
					// copy that later changes cannot alter.
					return GetMultipleServersFailDescription(_dsLoginsToConnectionManagers.Values.ToList());
				}
			}
		}

		public LocalizedString FilterServerFailDescription => _filterServerConnectionManager.FailDescription;

		public LocalizedString MessagingServerFailDescription => _messagingServerConnectionManager.FailDescription;

		/// <summary>
		/// Each entry pairs a server's info with its status at the moment of the call; the returned
		/// list does not track later changes.
		/// </summary>
		public ReadOnlyCollection<ServerStatusInfo> ExecutionServerInfos
		{
			get
			{
				lock (_esLoginsToConnectionManagers)
				{
					return GetServerStatusInfoCollection(_esLoginsToConnectionManagers.Values.ToList());
				}
			}
		}

		public ReadOnlyCollection<ServerStatusInfo> DataServerInfos
		{
			get
			{
				lock (_dsLoginsToConnectionManagers)
				{
					return GetServerStatusInfoCollection(_dsLoginsToConnectionManagers.Values.ToList());
				}
			}
		}

		public ServerConnectionStatus DataServerStatus
		{
			get
			{
				lock (_dsLoginsToConnectionManagers)
				{
					return GetMultipleServersStatus(_dsLoginsToConnectionManagers.Values.ToList());
				}
			}
		}

		public ServerConnectionStatus ExecutionServerStatus
		{
			get
			{
				lock (_esLoginsToConnectionManagers)
				{
					return GetMultipleServersStatus(_esLoginsToConnectionManagers.Values.ToList());
				}
			}
		}

		public LocalizedString ExecutionServerFailDescription
		{
			get
			{
				lock (_esLoginsToConnectionManagers)
				{
					return GetMultipleServersFailDescription(_esLoginsToConnectionManagers.Values.ToList());
				}
			}
		}

		static LocalizedString GetMultipleServersFailDescription(IList<ConnectionManagerDescriptor> servers)
		{
			lock (servers)
			{
				return servers.Select(s => s.ConnectionManager)
					.Where(connectionManager => connectionManager.FailDescription != null)
					.Select(connectionManager => connectionManager.FailDescription)
					.FirstOrDefault();
			}
		}

		static ServerConnectionStatus GetMultipleServersStatus(IList<ConnectionManagerDescriptor> servers)
		{
			lock (servers)
			{
				// An empty set counts as Stopping, so a kind with no servers yet never reports
				// LoggedIn.
				if (servers.Count == 0)
				{
					return Common.Auth.ServerConnectionStatus.Stopping;
				}

				// Aggregate status over all servers of one kind. Precedence is Disconnected, then
				// Stopping, then LoggedIn, else Connecting. For example, {Disconnected,
				// Disconnected} gives Disconnected, {Disconnected, Stopping} gives Stopping, and
				// {LoggedIn, Connecting} gives Connecting.
				var loggedOut = true;
				var loggedIn = true;
				var disconnected = true;

				foreach (var streamingManager in servers.Select(s => s.ConnectionManager))
				{
					// A Disconnected server still counts toward loggedOut, so a mix of Stopping
					// and Disconnected servers reports Stopping.
					if (streamingManager.Status != Common.Auth.ServerConnectionStatus.Stopping &&
						streamingManager.Status != Common.Auth.ServerConnectionStatus.Disconnected)
					{
						loggedOut = false;
					}

					if (streamingManager.Status != Common.Auth.ServerConnectionStatus.LoggedIn)
					{
						loggedIn = false;
					}

					if (streamingManager.Status != Common.Auth.ServerConnectionStatus.Disconnected)
					{
						disconnected = false;
					}
				}

				// A set where every server is Disconnected also leaves loggedOut true, so this
				// check has to come first to report Disconnected rather than Stopping.
				if (disconnected)
				{
					return Common.Auth.ServerConnectionStatus.Disconnected;
				}
				else if (loggedOut)
				{
					return Common.Auth.ServerConnectionStatus.Stopping;
				}
				else if (loggedIn)
				{
					return Common.Auth.ServerConnectionStatus.LoggedIn;
				}
				else
				{
					return Common.Auth.ServerConnectionStatus.Connecting;
				}
			}
		}

		static ReadOnlyCollection<ServerStatusInfo> GetServerStatusInfoCollection(IList<ConnectionManagerDescriptor> servers)
		{
			lock (servers)
			{
				// The selection is copied into a new list right away, so statuses are read while
				// the lock is held.
				var statusInfos = servers.Select(s => new ServerStatusInfo(s.ServerInfo, s.ConnectionManager.Status));
				return new ReadOnlyCollection<ServerStatusInfo>(new List<ServerStatusInfo>(statusInfos));
			}
		}

		public ServerConnectionStatus MessagingServerStatus => _messagingServerConnectionManager.Status;

		/// <summary>
		/// Kicks from the authentication connection and from every connection manager are re-raised
		/// with the multiplexer as sender.
		/// </summary>
		void OnUserKicked(object sender, UserKickedEventArgs e)
		{
			CurrentUserKicked?.Invoke(this, e);
		}

		void OnServerStatusChanged(object sender, StatusChangedEventArgs args)
		{
			var channelName = args.ChannelName;
			// The per-server channel name is reduced to its kind. The heartbeat service uses the
			// full name, while routing and the raised event use the kind.
			var generalChannelName = ChannelNames.GeneralChannelName(channelName);

			switch (args.NewStatus)
			{
				case Common.Auth.ServerConnectionStatus.LoggedIn:
					// Only execution, data and filter connections are added to or removed from the
					// heartbeat set. Messaging and metrics status changes skip this step.
					if (generalChannelName == "ExecutionServer" || generalChannelName == "DataServer" ||
					    generalChannelName == "FilterServer")
					{
						_heartBeatService.AddServer(channelName);
					}

					break;

				case Common.Auth.ServerConnectionStatus.Disconnected:
					if (generalChannelName == "ExecutionServer" || generalChannelName == "DataServer" ||
					    generalChannelName == "FilterServer")
					{
						_heartBeatService.RemoveServer(channelName);
					}

					break;
			}

			// Only the data and execution channels managers are told about status changes; other
			// kinds have no channels manager here.
			switch (generalChannelName)
			{
				case "DataServer":
					_multiplexerTypeToChannelsManager[MultiplexorTypes.Data].OnStatusChanged(channelName, args.NewStatus);
					break;

				case "ExecutionServer":
					_multiplexerTypeToChannelsManager[MultiplexorTypes.Execution].OnStatusChanged(channelName, args.NewStatus);
					break;
			}

			// Stopping is passed to the channel managers but not raised to listeners.
			if (args.NewStatus == Common.Auth.ServerConnectionStatus.Stopping)
			{
				return;
			}

			var capabilities = GetCapabilities(generalChannelName, channelName);

			RaiseServerStatusChanged(generalChannelName, args.NewStatus, capabilities, channelName);
		}

		/// <summary>
		/// For data and execution servers, the server is found by matching its manager's channel
		/// name. The result is null when no descriptor matches, for example after it was replaced.
		/// </summary>
		IList<string> GetCapabilities(string generalChannelName, string channelName)
		{
			switch (generalChannelName)
			{
				case "DataServer":
					// The dictionary that writers lock is locked here around the read.
					lock (_dsLoginsToConnectionManagers)
						return ReadCapabilities(_dsLoginsToConnectionManagers.Values, channelName);
				case "ExecutionServer":
					lock (_esLoginsToConnectionManagers)
						return ReadCapabilities(_esLoginsToConnectionManagers.Values, channelName);
				case "FilterServer":
					return FilterServerInfo?.Capabilities;
				case "MessagingServer":
					return MessagingServerInfo?.Capabilities;
				default:
					logger.Debug("Unknown general channel name {0}", generalChannelName);
					return null;
			}
		}

		static IList<string> ReadCapabilities(ICollection<ConnectionManagerDescriptor> servers, string channelName)
		{
			lock (servers)
			{
				var server = servers.FirstOrDefault(s => s.ConnectionManager.ServerChannelName == channelName);

				return server?.ServerInfo?.Capabilities;
			}
		}

		public ReadOnlyServerInfo DataServerOverride { get; set; }

		public ReadOnlyServerInfo ExecutionServerOverride { get; set; }

		/// <summary>
		/// The timeout, in milliseconds, covers both waiting for the authentication login and the
		/// logins of every gathered connection. It returns false if time runs out.
		/// </summary>
		public bool WaitAllLoggedIn(int timeout)
		{
            return GetLoggedInWaiter().Wait(timeout);
		}

		Task GetLoggedInWaiter()
		{
			// The continuation runs only after the event is set. Login tasks are therefore
			// collected from whatever data and execution managers exist at that moment, and
			// connections added later are not awaited.
			var task = _serversAreProvided.AsTask().ContinueWith(_ =>
			{
				// This holds the data-server lock, and the execution-server lock while it reads
				// the execution-server map.
				lock (_dsLoginsToConnectionManagers)
				{
					var tasks = new List<Task> {_authenticationService.ServerManagerConnectionManager.LoginWaitTask};
                    tasks.AddRange(_dsLoginsToConnectionManagers.Values.Select(s => s.ConnectionManager.LoginWaitTask));
                    lock (_esLoginsToConnectionManagers)
                        tasks.AddRange(_esLoginsToConnectionManagers.Values.Select(s => s.ConnectionManager.LoginWaitTask));

                    if (FilterServerInfo != null)
                    {
                        tasks.Add(_filterServerConnectionManager.LoginWaitTask);
                    }

                    // An empty body means the combined task completes when every login task has
                    // finished, whether it succeeded, failed or was cancelled. A failed login
                    // still counts as done.
                    return new TaskFactory().ContinueWhenAll(tasks.ToArray(), __ => { });
                }
			});

			// Unwrap turns the Task<Task> from ContinueWith into a task that finishes when the
			// inner ContinueWhenAll does.
			return task.Unwrap();
		}

		#endregion

		public event EventHandler<ServerStatusChangedArgs> ServerStatusChanged;

		void RaiseServerStatusChanged(string serverName, ServerConnectionStatus status, IList<string> capabilities,
			string serverChannelName)
		{
			ServerStatusChanged?.Invoke(this, new ServerStatusChangedArgs(serverName, status, capabilities, serverChannelName));
		}

		/// <summary>
		/// Stop is called on every data, execution, filter and messaging connection first, so they
		/// shut down together. Disconnection is then awaited one manager at a time outside the
		/// locks. The messaging connection is stopped but not awaited.
		/// </summary>
		async Task StopOtherThanSmAsync()
		{
			var connectionManagers = new List<IConnectionManager>();

			lock (_dsLoginsToConnectionManagers)
			{
				foreach (var dataServerConnectionManager in _dsLoginsToConnectionManagers.Values.Select(ds => ds.ConnectionManager))
				{
					dataServerConnectionManager.Stop();
					connectionManagers.Add(dataServerConnectionManager);
				}
			}

			lock (_esLoginsToConnectionManagers)
			{
				foreach (var executionServerConnectionManager in _esLoginsToConnectionManagers.Values.Select(es => es.ConnectionManager))
				{
					executionServerConnectionManager.Stop();
					connectionManagers.Add(executionServerConnectionManager);
				}
			}

			if (_filterServerConnectionManager != null)
			{
				_filterServerConnectionManager.Stop();
				connectionManagers.Add(_filterServerConnectionManager);
			}

			_messagingServerConnectionManager?.Stop();

			foreach (var connectionManager in connectionManagers)
			{
				await connectionManager.EnsureDisconnectedAsync();
			}
		}

		/// <summary>
		/// A non-null result from SetConnectHostAndPort is an error, and the method returns without
		/// starting. Otherwise SafeStart runs on the thread pool and this returns at once; a false
		/// result is only logged.
		/// </summary>
		static void SetAndConnect(TokenClientToServerConnectionManager connectionManager, ReadOnlyServerInfo serverInfo)
		{
			var result = connectionManager.SetConnectHostAndPort(serverInfo.Address, serverInfo.Port,
				serverInfo.UseBigEndian);

			if (result != null)
			{
				return;
			}

			Task.Run(connectionManager.SafeStart).ContinueWith(t =>
			{
				if (!t.Result)
				{
					logger.Error("Safe start failed for {0}", serverInfo);
				}

				logger.Debug("Started connecting to {0}", serverInfo);
			});
		}

		/// <summary>
		/// Pairs the info a connection manager was built from with that manager.
		/// GetOrAddConnectionManager compares this info with incoming info to decide between reuse
		/// and replacement.
		/// </summary>
		class ConnectionManagerDescriptor
		{
			public ReadOnlyServerInfo ServerInfo { get; }

			public TokenClientToServerConnectionManager ConnectionManager { get; }

			public ConnectionManagerDescriptor(ReadOnlyServerInfo serverInfo, TokenClientToServerConnectionManager connectionManager)
			{
				ServerInfo = serverInfo;
				ConnectionManager = connectionManager;
			}
		}

		/// <summary>
		/// Returns true only when an execution connection for that login is currently LoggedIn.
		/// With no execution connections it returns false.
		/// </summary>
		public bool IsAvailable(string serverName)
		{
			lock (_esLoginsToConnectionManagers)
			{
				if (_esLoginsToConnectionManagers.Count == 0)
				{
					return false;
				}

				return _esLoginsToConnectionManagers.Values
					.Any(x => x.ServerInfo.ServerLogin == serverName && x.ConnectionManager.Status == Common.Auth.ServerConnectionStatus.LoggedIn);
			}
		}

		/// <summary>
		/// Stopping is started but not awaited, so Dispose returns before connections finish
		/// disconnecting. The handlers are detached afterwards.
		/// </summary>
		public void Dispose()
		{
			// Don't want resharper to complain about async StopOtherThanSm() => StopOtherThanSmAsync()
			StopOtherThanSmAsync();

			if (_authenticationService != null)
				_authenticationService.StopOtherThanSm -= StopOtherThanSmAsync;

			if (_authenticationService?.ServerManagerConnectionManager != null)
			{
				_authenticationService.ServerManagerConnectionManager.StatusChanged -= OnServerManagerStatusChanged;
				_authenticationService.ServerManagerConnectionManager.CurrentUserKicked -= OnUserKicked;
			}

			if (_filterServerConnectionManager != null)
			{
				_filterServerConnectionManager.StatusChanged -= OnServerStatusChanged;
				_filterServerConnectionManager.CurrentUserKicked -= OnUserKicked;
			}

			if (_metricsServerConnectionManager != null)
			{
				_metricsServerConnectionManager.StatusChanged -= OnServerStatusChanged;
				_metricsServerConnectionManager.CurrentUserKicked -= OnUserKicked;
			}

			_messagingServerConnectionManager.StatusChanged -= OnServerStatusChanged;

			_dataParametersProvider.ParametersChanged -= OnDataParametersArrived;
			_executionServerNamesProvider.ExecutionServerChanged -= OnExecutionServerChanged;
		}
	}
}
