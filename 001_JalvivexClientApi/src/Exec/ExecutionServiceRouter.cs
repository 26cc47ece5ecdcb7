/*
 * Routes messages from the execution server to per-trader execution services, keyed by lower-cased
 * trader login, and exposes trader-level commands such as cancel, cover and force cancel that act
 * through the same services. The constructor subscribes to eight message types on the
 * execution-server channel, and Dispose removes those subscriptions. Each trader-related message
 * is checked against the current user's role: a plain trader routes only its own messages and a
 * manager only other traders' messages. Services are created lazily on first need and announced
 * through a private added event. A change of manager parameters drops the services of users who
 * are no longer managed and announces each removal. One order-id generator and one cover message
 * builder are created with the first service and shared by every service created after it.
 */
namespace Jalvivex.ClientApi.Exec
{
    using Auth;
    using Common.Service.Orders;
    using Common.Time;
    using Common.Transport.Bus;
    using Common.Transport.Tcp.Messages;
    using Common.Transport.Tcp.Messages.Data;
    using Exec.State;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Jalvivex.Common.Threading;
    using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
    using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
    using Jalvivex.Config.Enums;
    using Jalvivex.Risks;
    using Jalvivex.Risks.Cover;
    using Jalvivex.Risks.MarketState;
    using Jalvivex.Risks.TraderState;
    using ActivityLogger;
    using Users;


    public class ExecutionServiceRouter : IExecutionServiceRouter,
        IExecutionCommandService,
        IDefaultDestinationProvider,
        IMessageHandler<Order>,
        IMessageHandler<OrderStatusUpdate>,
        IMessageHandler<Position>,
        IMessageHandler<Execution>,
        IMessageHandler<RiskStatusChanged>,
        IMessageHandler<TradingSnapshot>,
        IMessageHandler<ExecutionQuoteInfo>,
        IMessageHandler<InitialDataBrackets>,
        IDisposable
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keyed by lower-cased trader id; every lookup lowers the id first, so "TraderA" and
        /// "tradera" share one service.
        /// </summary>
        private readonly ConcurrentDictionary<string, IExecutionService> _executionServices = new ConcurrentDictionary<string, IExecutionService>();

        /// <summary>
        /// Holds only the latest quote info per symbol, because each new message overwrites the
        /// entry for its symbol.
        /// </summary>
        private readonly ConcurrentDictionary<string, ExecutionQuoteInfo> _exeQuoteInfo =
            new ConcurrentDictionary<string, ExecutionQuoteInfo>();

        private readonly ICurrentUserService _currentUserService;
        private readonly IDefaultDestinationProvider _defaultDestinationProvider;
        private readonly IBus _bus;
        private readonly MultipleUsersProvider _usersProvider;
        private readonly IOrdersSender _ordersSender;
        private readonly IActivityLogWriter _activityLog;
        private readonly ICoveringRegistry _coveringRegistry;
        private readonly IGenericTraderStateRegistry<IClientTraderState> _registry;
        private readonly IRiskManagement _riskManagement;
        private readonly IExecuteWhenReadyService _executeWhenReadyService;
        private readonly IExecutionServerAvailabilityProvider _esAvailabilityProvider;
        private readonly IExecutionServerNameProvider _executionServerNameProvider;
        private readonly ITradeStateProvider _tradeStateProvider;
        private readonly ITimeService _timeService;
        private readonly IMarketStateRegistry _marketStateRegistry;
        /// <summary>
        /// Passed unchanged to every ExecutionService this router creates.
        /// </summary>
        private readonly bool _allowEmptyDestination;

        /// <summary>
        /// Null until InitCommonCoverMessagesBuilder runs, then passed to every ExecutionService
        /// created afterwards.
        /// </summary>
        private OrderIdsGenerator _orderIdsGenerator;

        /// <summary>
        /// Set together with _orderIdsGenerator and built on it, so cover messages and service
        /// orders draw ids from one generator.
        /// </summary>
        private ICommonCoverMessagesBuilder _commonCoverMessagesBuilder;

        /// <param name="esAvailabilityProvider">Available only for current trader</param>
        /// <param name="tradeStateProvider">Available only for current trader</param>
        public ExecutionServiceRouter(
            IBus bus,
            IOrdersSender ordersSender,
            MultipleUsersProvider usersProvider,
            ICurrentUserService currentUserService,
            ITimeService timeService,
            IMarketStateRegistry marketStateRegistry,
            IDefaultDestinationProvider defaultDestinationProvider,
            IActivityLogWriter activityLog,
            ICoveringRegistry coveringRegistry,
            IGenericTraderStateRegistry<IClientTraderState> registry,
            IRiskManagement riskManagement,
            IExecuteWhenReadyService executeWhenReadyService,
            IExecutionServerAvailabilityProvider esAvailabilityProvider,
            IExecutionServerNameProvider executionServerNameProvider,
            ITradeStateProvider tradeStateProvider,
            bool allowEmptyDestination)
        {
            _currentUserService = currentUserService;
            _defaultDestinationProvider = defaultDestinationProvider;
            _bus = bus;
            _usersProvider = usersProvider;
            _timeService = timeService;
            _marketStateRegistry = marketStateRegistry;
            _ordersSender = ordersSender;
            _activityLog = activityLog;
            _coveringRegistry = coveringRegistry;
            _registry = registry;
            _riskManagement = riskManagement;
            _executeWhenReadyService = executeWhenReadyService;
            _esAvailabilityProvider = esAvailabilityProvider;
            _executionServerNameProvider = executionServerNameProvider;
            _tradeStateProvider = tradeStateProvider;
            _allowEmptyDestination = allowEmptyDestination;

            // Keeps the service map in step with the set of managed users; Dispose detaches this
            // handler again.
            currentUserService.ManagerParametersChanged += OnCurrentUserManagerParametersChanged;

            // Each subscription is filtered to the execution-server channel, and Dispose must undo
            // exactly this set of eight.
            bus.Subscribe<Order>(this, ChannelNames.IsFromExeServer);
            bus.Subscribe<OrderStatusUpdate>(this, ChannelNames.IsFromExeServer);
            bus.Subscribe<Position>(this, ChannelNames.IsFromExeServer);
            bus.Subscribe<Execution>(this, ChannelNames.IsFromExeServer);
            bus.Subscribe<RiskStatusChanged>(this, ChannelNames.IsFromExeServer);
            bus.Subscribe<TradingSnapshot>(this, ChannelNames.IsFromExeServer);
            bus.Subscribe<InitialDataBrackets>(this, ChannelNames.IsFromExeServer);
            bus.Subscribe<ExecutionQuoteInfo>(this, ChannelNames.IsFromExeServer);
        }

        public void Dispose()
        {
            // Mirrors the constructor's subscriptions one for one, so no handler stays registered
            // on the bus after disposal.
            _bus.Unsubscribe<Order>(this, ChannelNames.IsFromExeServer);
            _bus.Unsubscribe<OrderStatusUpdate>(this, ChannelNames.IsFromExeServer);
            _bus.Unsubscribe<Position>(this, ChannelNames.IsFromExeServer);
            _bus.Unsubscribe<Execution>(this, ChannelNames.IsFromExeServer);
            _bus.Unsubscribe<RiskStatusChanged>(this, ChannelNames.IsFromExeServer);
            _bus.Unsubscribe<TradingSnapshot>(this, ChannelNames.IsFromExeServer);
            _bus.Unsubscribe<InitialDataBrackets>(this, ChannelNames.IsFromExeServer);
            _bus.Unsubscribe<ExecutionQuoteInfo>(this, ChannelNames.IsFromExeServer);

            _currentUserService.ManagerParametersChanged -= OnCurrentUserManagerParametersChanged;
        }

        /// <summary>
        /// Removes every key not in the lowered managed-users list; a null list counts as empty, so
        /// all services go. For example, with services "a", "b" and "c" and managed users ["A",
        /// "C"], only "b" is removed and reported.
        /// </summary>
        private void OnCurrentUserManagerParametersChanged(ImmutableManagerParameters managerParameters)
        {
            logger.Info("Removing unmanaged users execution services");

            // We remove all unmanaged users services as they can't send orders now
            foreach (var key in _executionServices.Keys.Except(
                (managerParameters.ManagedUsers ?? Enumerable.Empty<string>()).Select(t => t.ToLowerInvariant())))
            {
                // Keys is a snapshot, so removing entries during the loop is allowed. TryRemove
                // makes the removed event fire only for an entry this call actually took out.
                if (_executionServices.TryRemove(key, out var traderExecutionService))
                {
                    executionServiceRemoved?.Invoke(key);
                }
            }
        }

        /// <summary>
        /// Routes the message to an appropriate handler.
        /// </summary>
        /// <typeparam name="T">Type of the message.</typeparam>
        /// <param name="message">Message to route.</param>
        /// <param name="headers">Message headers.</param>
        private void RedirectMessage<T>(T message, IDictionary<string, string[]> headers)
            where T : ITraderRelated
        {
            // A null TraderId stays null. A trader's router then rejects the message as addressed
            // to the wrong user, and a manager's router reaches DoFindOrAddExecutionService, which
            // logs "Empty login".
            RedirectMessage(message, headers, message.TraderId?.ToLowerInvariant());
        }

        /// <summary>
        /// Routes the message to an appropriate handler.
        /// </summary>
        /// <typeparam name="T">Type of the message.</typeparam>
        /// <param name="message">Message to route.</param>
        /// <param name="headers">Message headers.</param>
        /// <param name="loweredUserId">User from whom the message was sent (might be <code>null</code> for software login).</param>
        private void RedirectMessage<T>(
            T message,
            IDictionary<string, string[]> headers,
            string loweredUserId)
        {
            // Only the current login is lowered here, so the match relies on callers passing an id
            // that is already lower-cased.
            var isCurrentTraderMessage = loweredUserId == _currentUserService.GetLoginOrFailSync().ToLowerInvariant();
            var isManager = _currentUserService.IsManagerOrFailSync();

            // Routing table: a manager receiving its own login, or a trader receiving someone
            // else's, is logged as an error and dropped; a trader receiving its own login, or a
            // manager receiving another login, is routed.
            if (isManager && isCurrentTraderMessage)
            {
                // As we are a manager we shouldn't get any messages on loweredUserId
                logger.Error("Got {0} message for manager {1}", typeof(T).Name, loweredUserId);
            }
            else if ((!isManager) && (!isCurrentTraderMessage))
            {
                // We shouldn't get other's orders as we are not a manager
                logger.Error("Got {0} message for the wrong user {1}", typeof(T).Name, loweredUserId);
            }
            else
            {
                // Creates the service on the first message for a trader, so incoming traffic alone
                // is enough to register a trader.
                IExecutionService executionService = DoFindOrAddExecutionService(loweredUserId);

                if (executionService == null)
                {
                    // Logging is already done in DoFindOrAddExecutionService
                    return;
                }

                logger.Trace("Redirecting {0} to the execution of {1}", message, loweredUserId);

                ((IMessageHandler<T>)executionService).Handle(message, headers);
            }
        }

        public void Handle(Order message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(OrderStatusUpdate message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(Position message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);

            // After routing, a manager requests user info for a trader it does not yet know.
            RequestSubordinatedTraderInfoIfNeed(message.TraderId);
        }

        public void Handle(Execution message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(RiskStatusChanged message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(TradingSnapshot message, IDictionary<string, string[]> headers)
        {
            // The "trader" header takes precedence, and the snapshot's own trader id is used only
            // when the header yields nothing.
            var traderId = FindTraderId(headers) ?? message?.FindTraderId();

            if (traderId == null)
            {
                logger.Warn("Unable to extract TraderId from TradingSnapshot. Ignoring.");

                return;
            }

            var loweredUserId = traderId.ToLowerInvariant();
            RedirectMessage(message, headers, loweredUserId);

            // Only snapshots that carry at least one position trigger the user-info request.
            var isPositionsAvailable = message.Positions.Any();

            if (isPositionsAvailable)
            {
                RequestSubordinatedTraderInfoIfNeed(loweredUserId);
            }
        }

        private static string FindTraderId(IDictionary<string, string[]> headers)
        {
            // The header must hold exactly one value; zero or several values give null, so the
            // caller falls back to the message.
            if (headers != null && headers.TryGetValue("trader", out var traderHeaders) && traderHeaders.Length == 1)
            {
                return traderHeaders[0];
            }
            return null;
        }

        public void Handle(ExecutionQuoteInfo message, IDictionary<string, string[]> headers)
        {
            _exeQuoteInfo[message.Symbol] = message;
        }

        public void Handle(InitialDataBrackets message, IDictionary<string, string[]> headers)
        {
            logger.Debug("Got InitialDataBrackets message from {0}", BusPredicates.From(headers));
        }

        /// <summary>
        /// A manager has no service of its own, so null is returned; a trader gets its own service,
        /// which is created if missing.
        /// </summary>
        public IExecutionService FindOrAddCurrentTraderExecutionService()
        {
            if (_currentUserService.IsManagerSync())
            {
                return null;
            }

            return DoFindOrAddExecutionService(_currentUserService.GetLoginOrFailSync().ToLowerInvariant());
        }

        public IExecutionService FindOrAddSubordinatedTraderExecutionService(string traderId)
        {
            // A non-manager is refused with an error log and null rather than being given another
            // trader's service.
            if (!_currentUserService.IsManagerSync())
            {
                logger.Error("Cannot return execution service for other trader {0} requested by non-manager {1}", traderId ?? "<null>", _currentUserService.FindLoginSync() ?? "<null>");
                return null;
            }

            return DoFindOrAddExecutionService(traderId.ToLowerInvariant());
        }

        /// <summary>
        /// A null id is logged and yields null. Otherwise the shared generator and builder are
        /// initialised first, then the service is fetched or created under the lowered id.
        /// </summary>
        private IExecutionService DoFindOrAddExecutionService(string loweredTraderId)
        {
            if (loweredTraderId == null)
            {
                logger.Error("Empty login");
                return null;
            }

            // Must run before GetOrAdd, because CreateExecutionService reads the generator and
            // builder fields that this call sets.
            InitCommonCoverMessagesBuilder();

            IExecutionService executionService = _executionServices.GetOrAdd(loweredTraderId, CreateExecutionService, out var added);

            // The added event is raised only when GetOrAdd reports that this call inserted the
            // entry.
            if (added)
            {
                executionServiceAdded?.Invoke(loweredTraderId, executionService);
            }

            return executionService;
        }

        private IExecutionService CreateExecutionService(string traderId)
        {
            return new ExecutionService(
                _activityLog,
                _timeService,
                _coveringRegistry,
                _registry,
                _riskManagement,
                _executeWhenReadyService,
                _defaultDestinationProvider,
                _commonCoverMessagesBuilder,
                _esAvailabilityProvider,
                _executionServerNameProvider,
                _tradeStateProvider,
                _orderIdsGenerator,
                _ordersSender,
                _marketStateRegistry,
                traderId,
                _allowEmptyDestination);
        }

        /// <summary>
        /// Returns early after the first call, so the generator and builder are created once and
        /// fixed to the role at that time.
        /// </summary>
        private void InitCommonCoverMessagesBuilder()
        {
            if (_commonCoverMessagesBuilder != null)
            {
                return;
            }

            // Managers issue ids in the manager space and traders in their own, so order ids from
            // the two roles do not share a space.
            OrderSpace os = _currentUserService.IsManagerOrFailSync() ? OrderSpace.Manager : OrderSpace.Trader;
            _orderIdsGenerator = new OrderIdsGenerator(os);
            _commonCoverMessagesBuilder = new CommonCoverMessagesBuilder(_orderIdsGenerator, _marketStateRegistry, _timeService, WhoCancel.System);
        }

        /// <summary>
        /// Private events; subscribers attach only through AddEngaged and RemoveEngaged.
        /// </summary>
        private event Action<string, IExecutionService> executionServiceAdded;
        private event Action<string> executionServiceRemoved;

        public void AddEngaged(
            Action<string, IExecutionService> onAddExecutionService,
            Action<string> onRemoveExecutionService)
        {
            // Subscribes first and then replays every existing service, so the subscriber sees the
            // current set as well as later additions.
            this.executionServiceAdded += onAddExecutionService;
            this.executionServiceRemoved += onRemoveExecutionService;


            foreach (var pair in _executionServices)
            {
                onAddExecutionService(pair.Key, pair.Value);
            }
        }

        public void RemoveEngaged(
            Action<string, IExecutionService> onAddExecutionService,
            Action<string> onRemoveExecutionService)
        {
            this.executionServiceAdded -= onAddExecutionService;
            this.executionServiceRemoved -= onRemoveExecutionService;

            // Reports every current trader as removed to the departing subscriber, so it can tear
            // down per-trader state it built in AddEngaged.
            foreach (var trader in _executionServices.Keys)
            {
                onRemoveExecutionService(trader);
            }
        }

        /// <summary>
        /// Lower-cased ids of the traders that currently have a service.
        /// </summary>
        public ICollection<string> ServicedLoweredTraders => _executionServices.Keys;

        public string GetDefaultDestination(MajorMarkets market)
        {
            return _defaultDestinationProvider.GetDefaultDestination(market);
        }

        public void SetDefaultDestination(MajorMarkets market, string destination)
        {
            _defaultDestinationProvider.SetDefaultDestination(market, destination);
        }

        /// <summary>
        /// Unlike DoFindOrAddExecutionService, this never creates a service; the command methods
        /// below act only on traders that already have one and otherwise log an error.
        /// </summary>
        private IExecutionService FindExecutionService(string traderId)
        {
            traderId = traderId.ToLowerInvariant();

            _executionServices.TryGetValue(traderId, out IExecutionService executionService);

            if (executionService == null)
            {
                logger.Error("There is no execution service for trader {0}", traderId);
            }

            return executionService;
        }

        public void CancelAll(string traderId)
        {
            FindExecutionService(traderId)?.CancelActiveOrders();
        }

        public void CancelOrderById(string traderId, string id)
        {
            FindExecutionService(traderId)?.CancelOrderById(id);
        }

        public Dictionary<TickerInSegment, RejectReasons> CoverAll(string traderId)
        {
            // A missing service gives an empty result instead of null.
            return FindExecutionService(traderId)?.CoverAll() ?? new Dictionary<TickerInSegment, RejectReasons>();
        }

        public RejectReasons? CoverPositionForTicker(string traderId, Guid segmentId, string ticker)
        {
            var srv = FindExecutionService(traderId);
            if (srv == null)
            {
                // A missing service is reported as Rejected; null is returned only when the
                // service itself returns null.
                return RejectReasons.Rejected;
            }

            return srv.CoverPositionForTicker(ticker, segmentId);
        }

        public void ForceCancelOrder(string traderId, string orderId, string symbol, Guid segmentId)
        {
            // Bypasses the per-trader services and goes straight to the bus, so it works even for
            // a trader with no service; the trader id is sent as given, not lowered.
            var request = new ManualCancelOrder
            {
                OrderId = orderId,
                SegmentId = segmentId,
                Symbol = symbol,
                TraderId = traderId
            };

            _bus.SendTo(request, "ExecutionServer");
        }

        public Dictionary<TickerInSegment, RejectReasons> CoverAllShort(string traderId)
        {
            // Same fallback as CoverAll, limited to short positions; CoverAllLong does the same
            // for long positions.
            return FindExecutionService(traderId)?.CoverAll(PositionSide.Short) ??
                   new Dictionary<TickerInSegment, RejectReasons>();
        }

        public Dictionary<TickerInSegment, RejectReasons> CoverAllLong(string traderId)
        {
            return FindExecutionService(traderId)?.CoverAll(PositionSide.Long) ??
                   new Dictionary<TickerInSegment, RejectReasons>();
        }

        private void RequestSubordinatedTraderInfoIfNeed(string traderId)
        {
            // Only managers request user info; a plain trader receives data about itself alone.
            if (_currentUserService.IsManagerOrFailSync())
            {
                // manager can receive info not only about his trader

                var trader = _usersProvider.FindByName(traderId);
                if (trader == null)
                {
                    // Loads the managed user when it is not yet known; the call's result is
                    // neither awaited nor kept, so message handling continues while the load runs.
                    _usersProvider.LoadManagedUserAsync(traderId, null);
                }
            }
        }
    }
}
