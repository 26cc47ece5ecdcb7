/*
 * Keeps a cache of trading parameters keyed by major market and login, and fills it from two
 * sources. One source is parameter messages pushed over the bus from execution servers. The other
 * is request/response resyncs sent to an execution server when it reaches LoggedIn, or when the
 * server-name provider reports refreshed parameters. Both paths hand their work to one serial
 * queue, which calls HandleTradingParametersInternal, so cache writes and ParametersChanged
 * notifications run one at a time. Parameters for another trading mode or an unknown major market
 * are logged and dropped without raising the event. Readers query the concurrent dictionary
 * directly from any thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using NLog;
using Dispatch;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.ClientApi.Users
{
	public class AlteRorParametersProvider : IParametersProvider<ImmutableTradingParameters>,
	                                              IMessageHandler<ImmutableTradingParameters>, IDisposable
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IBus _bus;
		private readonly ITradingModeIdentity _tradingModeIdentity;
		private readonly IExecutionServerNamesProvider _namesProvider;
		private readonly IServersMultiplexor _exeServerMultiplexer;
		private readonly IRequestResponseSenderService _senderService;
		private readonly IExecutionServerAvailabilityProvider _availabilityProvider;
		private readonly IChannelToExecutionServerNameConverter _channelToExecutionServerNameConverter;
		/// <summary>
		/// A concurrent dictionary lets callers of GetAllParameters and FindParameters read while
		/// the queue writes. A later parameter for the same market and login replaces the earlier
		/// one.
		/// </summary>
		private readonly IDictionary<MarketAndLogin, ImmutableTradingParameters> _tradingParameters = new ConcurrentDictionary<MarketAndLogin, ImmutableTradingParameters>();
		
		/// <summary>
		/// Every cache write and event raise goes through this queue, whether it starts from a bus
		/// message or a resync response.
		/// </summary>
		private readonly SerialQueue _serialQueue = new SerialQueue("AlteRorParametersProviderQueue", SerialQueueFeatures.RecursiveSyncDispatch);
		
		public event EventHandler<ParametersChangedEventArgs<ImmutableTradingParameters>> ParametersChanged;

		public AlteRorParametersProvider(IBus bus, IExecutionServerNamesProvider namesProvider,
		                                      IServersMultiplexor exeServerMultiplexer,
		                                      IExecutionServerAvailabilityProvider availabilityProvider,
		                                      IChannelToExecutionServerNameConverter channelToExecutionServerNameConverter,
		                                      IRequestResponseSenderService senderService,
		                                      ITradingModeIdentity tradingModeIdentity)
		{
			_bus = bus;
			_namesProvider = namesProvider;
			_exeServerMultiplexer = exeServerMultiplexer;
			_channelToExecutionServerNameConverter = channelToExecutionServerNameConverter;
			_availabilityProvider = availabilityProvider;
			_tradingModeIdentity = tradingModeIdentity;
			_senderService = senderService;
		    
			// The constructor makes three subscriptions, and Dispose undoes each of them.
			_bus.Subscribe<ImmutableTradingParameters>(this, ChannelNames.IsFromExeServer);
			_namesProvider.ExecutionServersRefreshed += OnExecutionServersRefreshed;
			_exeServerMultiplexer.ServerStatusChanged += OnServerStatusChanged;
		}

		public void Dispose()
		{
			_namesProvider.ExecutionServersRefreshed -= OnExecutionServersRefreshed;
			_exeServerMultiplexer.ServerStatusChanged -= OnServerStatusChanged;
			_bus.Unsubscribe<ImmutableTradingParameters>(this, ChannelNames.IsFromExeServer);
		}
		
		/// <summary>
		/// Returns false when the parameters were not stored, and the caller then raises no event.
		/// For example, a segment whose trading market belongs to a different mode than
		/// _tradingModeIdentity is logged and rejected before the major-market check.
		/// </summary>
		private bool AddOrUpdateTradingParameters(ImmutableTradingParameters parameters)
		{
			var market = parameters.SegmentId.ToTradingMarket();
			if (market.ToTradingMode() != _tradingModeIdentity.TradingMode)
			{
				Logger.Error("Got ImmutableTradingParameters for {0} and {1} market which does not correspond to trading mode {2}",
				             parameters.Login, market, _tradingModeIdentity.TradingMode);
				return false;
			}
			var majorMarket = parameters.SegmentId.ToMajorMarket();
			if (majorMarket == MajorMarkets.Unknown)
			{
				Logger.Error("Market can't be unknown: {0}", parameters.Login);
				return false;
			}
			// The key uses the major market, not the segment id. Two segments that map to the same
			// major market for the same login therefore overwrite each other.
			_tradingParameters[new MarketAndLogin(majorMarket, parameters.Login)] = parameters;
			return true;
		}

		public void Handle(ImmutableTradingParameters message, IDictionary<string, string[]> headers)
		{
			// Handle returns at once and defers the work to the queue. Pushed updates are thus
			// ordered together with response batches handled in OnResponse.
			_serialQueue.DispatchAsync(() =>
			{
				var tradingMarket = SegmentIdExtensions.ToTradingMarket(message.SegmentId);
				Logger.Debug("Trading parameters update arrived for {0} market: {1}", tradingMarket, message);
				HandleTradingParametersInternal(message);
			});
		}
		
		private void HandleTradingParametersInternal(ImmutableTradingParameters message)
		{
			Logger.Debug("Applying trading params {0}", message);
			
			var change = AddOrUpdateTradingParameters(message);
			if (!change)
			{
				return;
			}
			// The event is raised on the queue after the store, so subscribers that query the
			// provider already see the new value.
			EventUtil.Raise(ParametersChanged, this, new ParametersChangedEventArgs<ImmutableTradingParameters>(message.SegmentId, message.SegmentId.ToMajorMarket(), message.Login, message));
		}

		/// <summary>
		/// Both sides are lower-cased, so matching ignores case. A null traderName matches only
		/// entries whose Login is null, because both sides become null.
		/// </summary>
		public List<ImmutableTradingParameters> GetAllParameters(string traderName)
		{
			traderName = traderName?.ToLowerInvariant();
			
			return _tradingParameters.Values.Where(p => p.Login?.ToLowerInvariant() == traderName).ToList();
		}

		public ImmutableTradingParameters FindParameters(string traderName, Guid segmentId)
		{
			// Ignores case: MarketAndLogin lower-cases the login.
			_tradingParameters.TryGetValue(new MarketAndLogin(segmentId.ToMajorMarket(), traderName),
			                               out var result);
			return result;
		}

		/// <summary>
		/// Turns the major market into the trading market of the current mode and then into a
		/// segment Guid. The other overload maps that Guid back to a major market for the key.
		/// </summary>
		public ImmutableTradingParameters FindParameters(string traderName, MajorMarkets market)
		{
			return FindParameters(traderName, market.ToTradingMarket(_tradingModeIdentity.TradingMode).ToGuid());
		}

		/// <summary>
		/// Groups the refreshed parameters by execution server and requests only from servers
		/// reported available. An unavailable server is skipped here and gets a full resync in
		/// OnServerStatusChanged once it reaches LoggedIn.
		/// </summary>
		private void OnExecutionServersRefreshed(object sender, ExecutionServersRefreshedEventArgs e)
		{
			var changes = e.Parameters.OfType<ImmutableTradingParameters>();
			// Run for each exe server
			foreach (var change in changes.GroupBy(tp => tp.ExecutionServer))
			{
				if (_availabilityProvider.IsAvailable(change.Key))
				{
					// The HashSet removes duplicate logins within a group, and IsForcedChange is
					// passed on as forceInactive.
					SendRequest(change.Key, new HashSet<string>(change.Select(g=>g.Login)), e.IsForcedChange);
				}
			}
		}

		private void OnServerStatusChanged(object sender, ServerStatusChangedArgs e)
		{
			// Only an execution server that reaches LoggedIn triggers a full resync of its
			// users. Other statuses and server types are ignored.
			if (e.ServerName == "ExecutionServer" && e.Status == ServerConnectionStatus.LoggedIn)
			{
				var serverName = _channelToExecutionServerNameConverter.Convert(e.ServerChannelName);
				if (string.IsNullOrWhiteSpace(serverName))
				{
					Logger.Error("Cant convert channel {0} to execution server name", e.ServerChannelName);
					return;
				}

				// Requests every user the names provider lists for this server, without forcing
				// inactive ones.
				var users = new HashSet<string>(_namesProvider.GetServerUsers(serverName));
				SendRequest(serverName, users, false);
			}
		}

		private void SendRequest(string serverName, ICollection<string> loginsToForce, bool forceInactive)
		{
			// An empty login set sends no request at all.
			if (loginsToForce.Count == 0)
				return;

			var request = new TradingParametersDatabaseRequest(loginsToForce, _tradingModeIdentity.TradingMode, forceInactive);
			
			Logger.Debug("Sending request {0} for {1} users to exe server {2}", request.RequestId, request.Logins.Count, serverName);
			Logger.Trace("Requested {0} logins for server {1} are {2}", request.RequestId, serverName, string.Join(", ", request.Logins.ToArray()));
			
			// OnResponse is the callback for this request, and it moves its processing onto the
			// serial queue.
			_senderService.SendAsyncRequest<TradingParametersDatabaseRequest, TradingParametersDatabaseResponse>(request, serverName, OnResponse);
		}

		private void OnResponse(TradingParametersDatabaseRequest request, TradingParametersDatabaseResponse response)
		{			
			Logger.Debug("{0} arrived on request {1} from exe server", nameof(TradingParametersDatabaseResponse), request.RequestId);
			_serialQueue.DispatchAsync(() =>
			{
				Logger.Debug("Start handling response on request {0}", request.RequestId);
				
				// A null list drops the whole response with a warning, so nothing is stored and no
				// event is raised.
				if (response.TradingParameters == null)
				{
					Logger.Warn("Got TradingParametersDatabaseResponse with null {0} will haven't been processed for request {1}", nameof(response.TradingParameters), request.RequestId);
					return;
				}
				
				Logger.Debug("{0} trading parameters updates arrived for {1}", response.TradingParameters.Count, request.RequestId);
				Logger.Trace("Trading params from {0} are [{1}]", request.RequestId, string.Join("], [ ", response.TradingParameters.Select(tp => tp.ToString())));
				
				// Each parameter has its own try, so one failure is logged and the rest of the
				// batch is still applied. The final Info line is logged even when some entries
				// failed.
				foreach (var param in response.TradingParameters)
				{
					try
					{
						HandleTradingParametersInternal(param);
					}
					catch (Exception e)
					{
						Logger.Error(e, "error while processing trading parameters response");
					}
				}
				
				Logger.Info("Trading parameters database successfully synchronized for request {0}", request.RequestId);
			});
		}
	}
}
