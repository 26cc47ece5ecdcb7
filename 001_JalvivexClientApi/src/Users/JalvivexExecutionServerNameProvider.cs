/*
 * Keeps trading parameters per major market and user login, and answers which execution server
 * serves which users and markets. Parameters arrive two ways: when the users provider reports
 * managed logins, a database request goes to ServerManager and its response is processed; single
 * ImmutableTradingParameters messages also arrive on the bus. Both paths run on one serial queue,
 * store each accepted parameter, raise ExecutionServerChanged for it, then rebuild two lookup maps
 * from everything stored and raise ExecutionServersRefreshed. The lookup methods read these
 * structures from the caller's thread.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Dispatch;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.ClientApi.Users {
    public class JalvivexExecutionServerNameProvider : IMessageHandler<ImmutableTradingParameters>, IServerRelatedUsersProvider, IExecutionServerNamesProvider, System.IDisposable {
        /// <summary>
        /// Execution server name to the names of the major markets it serves; this map and the
        /// reverse one below are replaced wholesale by UpdateMaps rather than edited in place.
        /// </summary>
        private IDictionary<string, string[]> _serverLoginToMarkets = new Dictionary<string, string[]>();
        private IDictionary<MajorMarkets, string[]> _marketToServerLogins = new Dictionary<MajorMarkets, string[]>();

        /// <summary>
        /// Keyed by major market and user login, so a later parameter for the same pair overwrites
        /// the earlier one. It is concurrent because lookups read it from other threads while the
        /// queue writes to it.
        /// </summary>
        private readonly IDictionary<MarketAndLogin, ImmutableTradingParameters> _tradingParameters;
        private readonly IBus _bus;
        private readonly MultipleUsersProvider _usersProvider;
        private readonly IRequestResponseSenderService _senderService;
        private readonly ITradingModeIdentity _tradingModeIdentity;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        // To be able to process events "in order", incoming updates from the bus must be serialized on this queue
        private readonly SerialQueue _serialQueue = new SerialQueue("JalvivexExecutionServerNameProviderQueue");

        public event EventHandler<ExecutionServersRefreshedEventArgs> ExecutionServersRefreshed;
        public event EventHandler<ExecutionServerInfoArgs> ExecutionServerChanged;

        public JalvivexExecutionServerNameProvider(IBus bus, MultipleUsersProvider usersProvider, IRequestResponseSenderService senderService, ITradingModeIdentity tradingModeIdentity) {
            _bus = bus;
            _usersProvider = usersProvider;
            _senderService = senderService;
            _tradingModeIdentity = tradingModeIdentity;
            _tradingParameters = new ConcurrentDictionary<MarketAndLogin, ImmutableTradingParameters>();

            bus.Subscribe(this, ChannelNames.IsFromServerManager);

            usersProvider.ManagedLoginsArrived += UsersProviderManagedLoginsArrived;
            usersProvider.ForcedManagedLoginsArrived += UsersProviderForcedManagedLoginsArrived;
        }

        public void Dispose() {
            _usersProvider.ForcedManagedLoginsArrived -= UsersProviderForcedManagedLoginsArrived;
            _usersProvider.ManagedLoginsArrived -= UsersProviderManagedLoginsArrived;
            _bus.Unsubscribe(this, ChannelNames.IsFromServerManager);
        }

        private void UsersProviderManagedLoginsArrived(string[] managedLogins) {
            SendAsyncRequest(managedLogins);
        }

        private void UsersProviderForcedManagedLoginsArrived(string[] managedLogins) {
            SendAsyncRequest(managedLogins, true);
        }

        /// <summary>
        /// The forced flag travels inside the request and is read back from it in OnResponse, so it
        /// survives the asynchronous round trip to UpdateMaps.
        /// </summary>
        private void SendAsyncRequest(IEnumerable<string> managedLogins, bool forcedInactiveParameters = false) {
            TradingMode mode = _tradingModeIdentity.TradingMode;
            var request = new TradingParametersDatabaseRequest(managedLogins, mode, forcedInactiveParameters);

            RequestResponseSenderServiceCallback<TradingParametersDatabaseRequest, TradingParametersDatabaseResponse> onResponse = OnResponse;

            _senderService.SendAsyncRequest(request, "ServerManager", onResponse);
            Logger.Info("Sending TradingParametersDatabaseRequest {0}", request.RequestId);
            Logger.Trace(request);
        }

        private void OnResponse(TradingParametersDatabaseRequest request, TradingParametersDatabaseResponse response) {
            Logger.Debug("TradingParametersDatabaseResponse arrived on request {0}", request.RequestId);

            _serialQueue.DispatchAsync(() => {
                Logger.Debug("Starting handling response on request {0}", request.RequestId);

                var tradingParameters = response.TradingParameters;
                // A null collection is dropped without touching the maps or raising either event.
                if(tradingParameters == null) {
                    Logger.Warn("Got TradingParametersDatabaseResponse with null {0} will haven't been processed", nameof(response.TradingParameters));
                    return;
                }

                try { 
                    Logger.Debug("{0} trading parameters updates arrived", tradingParameters.Count);
                    Logger.Trace(string.Join(", ", tradingParameters.Select(
                        (tp) => $"{tp.SegmentId} - {tp.Login}")));

                    // Each parameter is stored and announced one at a time, then the maps are
                    // rebuilt once for the whole batch. A parameter rejected by
                    // AddOrUpdateTradingParameters is skipped here but is still passed on in
                    // ExecutionServersRefreshed.
                    foreach(var tradingParameter in tradingParameters) {
                        HandleTradingParametersInternal(tradingParameter);
                    }

                    UpdateMaps(tradingParameters, request.ForcedInactiveParameters);
                    } catch(Exception e) {
                        Logger.Error(e, "Failed handling trading parameters database for {0}", request.RequestId);
                        return;
                    }

                Logger.Debug("Finished handling response on request {0}", request.RequestId);
            });
        }

        /// <summary>
        /// Add and Update if needed
        /// </summary>
        private bool AddOrUpdateTradingParameters(ImmutableTradingParameters parameters) {
            // Returns false without storing when the segment's trading market belongs to another
            // trading mode than the current one, or when its major market is Unknown.
            var tradingMarket = parameters.SegmentId.ToTradingMarket();
            if(tradingMarket.ToTradingMode() != _tradingModeIdentity.TradingMode) {
                Logger.Error("Got ImmutableTradingParameters for {0} and {1} market which does not correspond to trading mode {2}",
                    parameters.Login, tradingMarket, _tradingModeIdentity.TradingMode);
                return false;
            }

            var major = parameters.SegmentId.ToMajorMarket();
            if(major == MajorMarkets.Unknown) {
                Logger.Error("Market can't be unknown: {0}", parameters.Login);
                return false;
            }

            _tradingParameters[new MarketAndLogin(major, parameters.Login)] = parameters;
            return true;            
        }

        private void UpdateMaps(IReadOnlyCollection<ITradingParameters> parameters, bool forceInactive) {
            // Rebuilds from all stored parameters, not only the incoming ones, pairing each major
            // market with the execution server, which sits in the Login slot of MarketAndLogin.
            // Example: stored entries (M1, user a, server S1), (M2, user b, S1) and (M1, user c,
            // S2) give S1 to M1 and M2, S2 to M1, M1 to S1 and S2, and M2 to S1.
            var marketAndLogins = _tradingParameters.Values
                .Select(tp => new MarketAndLogin(tp.SegmentId.ToMajorMarket(), tp.ExecutionServer))
                .ToList();

            _serverLoginToMarkets = marketAndLogins
                .GroupBy(x => x.Login)
                .ToDictionary(x => x.Key, CreateMarketsArray);

            _marketToServerLogins = marketAndLogins
                .GroupBy(x => x.Market)
                .ToDictionary(x => x.Key, CreateServerLoginsArray);

            // Add markets and logins: update the list of markets / logins in AT
            ExecutionServersRefreshed?.Raise(this, new ExecutionServersRefreshedEventArgs(parameters, forceInactive));
        }

        public void Handle(ImmutableTradingParameters message, IDictionary<string, string[]> headers) {
            _serialQueue.DispatchAsync(() => {
                var market = message.SegmentId.ToTradingMarket();
                Logger.Debug("Trading params arrived from SM for {0} market: {1}", market, message);
                if(HandleTradingParametersInternal(message)) {
                    // Counts as blocked when both buying powers are within double.Epsilon of zero.
                    // DayBP 0 with NightBP 0 is blocked; DayBP 0 with NightBP 500 is not, unless
                    // IsBlocked is set.
                    var blocked = Math.Abs(message.DayBP) < double.Epsilon && Math.Abs(message.NightBP) < double.Epsilon;
                    UpdateMaps(new ITradingParameters[] { message }, message.IsBlocked || blocked);
                }
                Logger.Debug("Trading params from SM processed for {0} market: {1}", market, message);
            });
            // Logged when the work is queued, so it can appear before the log lines inside the
            // lambda.
            Logger.Debug("Scheduled handling for trading params {0}", message);
        }

        private bool HandleTradingParametersInternal(ImmutableTradingParameters message) {
            if(AddOrUpdateTradingParameters(message)) {
                // Raised on the queue thread right after storing and before UpdateMaps runs, so
                // handlers still see the previous maps.
                ExecutionServerInfoArgs args = new ExecutionServerInfoArgs(message.Market, message.ExecutionServer);
                ExecutionServerChanged?.Invoke(this, args);
                return true;
            }
            return false;
        }

        public string[] GetMarkets(string serverLogin) {
            return _serverLoginToMarkets.TryGetValue(serverLogin, out string[] markets)
                ? markets
                : Array.Empty<string>();
        }

        /// <summary>
        /// Unlike GetMarkets, this returns null rather than an empty array when the market has no
        /// servers.
        /// </summary>
        public string[] FindRelatedExecutionServerLogins(MajorMarkets market) {
            _marketToServerLogins.TryGetValue(market, out string[] logins);
            return logins;
        }

        private static string[] CreateServerLoginsArray(IGrouping<MajorMarkets, MarketAndLogin> group) {
            // The HashSet drops duplicate server names, and the order of the resulting array is
            // not defined.
            return new HashSet<string>(group.Select(x => x.Login)).ToArray();
        }

        private static string[] CreateMarketsArray(IEnumerable<MarketAndLogin> group) {
            return new HashSet<string>(group.Select(x => x.Market.ToString())).ToArray();
        }

        public ISet<string> GetRelatedUsers(string serverName, MajorMarkets market) {
            if(serverName == null) {
                Logger.Error("'{0}' can't be null", nameof(serverName));
                return new HashSet<string>();
            }
            // Logins are lower-cased before collection; a null login stays null in the set.
            return new HashSet<string>((from tp in _tradingParameters.Values
                                        where tp.SegmentId.ToMajorMarket() == market && tp.ExecutionServer == serverName
                                        select tp.Login?.ToLowerInvariant())
                                       .Distinct());
        }

        /// <summary>
        /// Returns null when no parameters are stored for this user under the segment's major
        /// market.
        /// </summary>
        public string FindServerName(string userName, Guid segmentId) {
            var login = new MarketAndLogin(segmentId.ToMajorMarket(), userName);
            if(!_tradingParameters.TryGetValue(login, out ImmutableTradingParameters tradingParameters)) {
                return null;
            }
            return tradingParameters?.ExecutionServer;
        }

        public IEnumerable<string> GetServerUsers(string serverLogin) {
            // Filtering is deferred until the caller enumerates, and the server name must match
            // exactly, case included.
            return _tradingParameters.Values
                .Where(s => s.ExecutionServer == serverLogin)
                .Select(s => s.Login);
        }
    }
}
