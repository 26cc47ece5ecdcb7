/*
 * Aggregates one trader's or every trader's execution data behind a single link string. Positions,
 * orders and executions are read from subscribed trader states, and position, order and execution
 * events are forwarded from subscribed execution services. Setting Link under the dataSync lock
 * removes every subscription, raises LinkChanged, then subscribes again for the new link; "*"
 * stands for all traders, and a null or empty link subscribes nothing. Managers register
 * SubscribeTraderExe/UnsubscribeTraderExe with the router and take the states of every matching
 * contained user, while other users get only their own execution service and the states of the
 * linked login. States arriving through OnStsCreated are added when they match the link, and
 * Dispose ends all subscriptions once.
 */
namespace Jalvivex.ClientTerminal.Framework.Linkage.Execution
{
    using Jalvivex.ClientApi.Auth;
    using Jalvivex.ClientApi.Data;
    using Jalvivex.ClientApi.Exec;
    using Jalvivex.ClientApi.Exec.Events;
    using Jalvivex.ClientApi.Exec.State;
    using Jalvivex.Common;
    using Jalvivex.Common.Domain;
    using Jalvivex.Common.Threading;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Utils;
    using Jalvivex.Common.Utils.Extensions;
    using Jalvivex.Config.Enums;
    using Jalvivex.Risks.TraderState;
    using NLog;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class LinkableExecutionQueryService : SegmentTraderStateCreatedSubscriberBase<IClientTraderState>, ILinkableExecutionQueryService
    {
        /// <summary>
        /// Link value meaning every trader; it is matched literally and never lowercased or
        /// compared against logins.
        /// </summary>
        public const string AllTraders = "*";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static int instanceCounter;
        /// <summary>
        /// Sequential number per instance, taken atomically so concurrent constructions get
        /// distinct values; it is only used to tell instances apart in the log.
        /// </summary>
        private readonly int instanceId = Interlocked.Increment(ref instanceCounter);
        /// <summary>
        /// Execution services whose events are being forwarded, keyed by lowercased login; an entry
        /// exists exactly while its three handlers are attached.
        /// </summary>
        private readonly ConcurrentDictionary<string, IExecutionService> subscribedExecutionServices = new ConcurrentDictionary<string, IExecutionService>();
        /// <summary>
        /// Trader states read by the queries, keyed by their own SegmentMarketAndLogin; this is a
        /// plain dictionary, and every access to it here happens under dataSync.
        /// </summary>
        private readonly Dictionary<SegmentMarketAndLogin, IClientTraderState> subscribedTraderStates = new Dictionary<SegmentMarketAndLogin, IClientTraderState>();

        private readonly ICurrentUserService currentUserService;
        private readonly IExecutionServiceRouter executionServiceRouter;

        /// <summary>
        /// Guards link changes, disposal, subscribedTraderStates and the query methods; the Link
        /// getter reads without it.
        /// </summary>
        private readonly object dataSync = new object();
        private bool disposed;
        private string link;

        private readonly EventSource<PositionChangedEventArgs> positionChangedSource = new EventSource<PositionChangedEventArgs>();
        private readonly EventSource<OrderUpdatedEventArgs> orderUpdatedSource = new EventSource<OrderUpdatedEventArgs>();
        private readonly EventSource<OrderExecutionArrivedEventArgs> orderExecutionArrivedSource = new EventSource<OrderExecutionArrivedEventArgs>();
        private readonly EventSource<TraderSettingsChangedEventArgs> traderSettingsChangedSource = new EventSource<TraderSettingsChangedEventArgs>();
        private readonly EventSource<PositionUnrealizedChangedEventArgs> positionUnrealizedChangedSource = new EventSource<PositionUnrealizedChangedEventArgs>();

        public LinkableExecutionQueryService(
            ICurrentUserService currentUserService,
            IExecutionServiceRouter executionServiceRouter,
            IGenericTraderStateRegistry<IClientTraderState> segmentTraderStateReusableFactory)
            : base(segmentTraderStateReusableFactory)
        {
            this.currentUserService = currentUserService;
            this.executionServiceRouter = executionServiceRouter;
        }

        /// <summary>
        /// Idempotent: a second call stops at the flag. Once disposed, SetLink and OnStsCreated
        /// become no-ops, while the query methods do not check the flag and just find no subscribed
        /// states.
        /// </summary>
        public override void Dispose()
        {
            lock (dataSync)
            {
                if (disposed)
                    return;

                base.Dispose();

                Unsubscribe();

                positionChangedSource.RemoveAllHandlers();
                orderUpdatedSource.RemoveAllHandlers();
                orderExecutionArrivedSource.RemoveAllHandlers();
                traderSettingsChangedSource.RemoveAllHandlers();
                positionUnrealizedChangedSource.RemoveAllHandlers();

                disposed = true;
            }
        }

        #region Implementation of IExecutionQueryService

        /// <summary>
        /// Handlers are kept in EventSource instances rather than event fields, so Dispose can drop
        /// every subscriber with RemoveAllHandlers.
        /// </summary>
        public event EventHandler<PositionChangedEventArgs> PositionChanged
        {
            add { positionChangedSource.AddHandler(value); }
            remove { positionChangedSource.RemoveHandler(value); }
        }
        public event EventHandler<OrderUpdatedEventArgs> OrderUpdated
        {
            add { orderUpdatedSource.AddHandler(value); }
            remove { orderUpdatedSource.RemoveHandler(value); }
        }
        public event EventHandler<OrderExecutionArrivedEventArgs> OrderExecutionArrived
        {
            add { orderExecutionArrivedSource.AddHandler(value); }
            remove { orderExecutionArrivedSource.RemoveHandler(value); }
        }
        public event EventHandler<TraderSettingsChangedEventArgs> TraderSettingsChanged
        {
            add { traderSettingsChangedSource.AddHandler(value); }
            remove { traderSettingsChangedSource.RemoveHandler(value); }
        }
        public event EventHandler<PositionUnrealizedChangedEventArgs> PositionUnrealizedChanged
        {
            add { positionUnrealizedChangedSource.AddHandler(value); }
            remove { positionUnrealizedChangedSource.RemoveHandler(value); }
        }

        #endregion Implementation of IExecutionQueryService

        #region Implementation of ILinkableService<in string>

        public event EventHandler<LinkChangedEventArgs<string>> LinkChanged;

        /// <summary>
        /// Called from SetLink while dataSync is held, so LinkChanged handlers run under that lock.
        /// </summary>
        private void RaiseLinkChanged(string oldLink, string newLink)
        {
            logger.Debug("Parent={0} changed from Link={1} to Link={2}.", instanceId, oldLink, newLink);
            LinkChanged.Raise(this, new LinkChangedEventArgs<string>(oldLink, newLink));
        }

        public string Link
        {
            get { return link; }
            set { SetLink(value); }
        }

        private void SetLink(string newLink)
        {
            lock (dataSync)
            {
                if (disposed)
                    return;

                // String equality here is ordinal and case-sensitive, so changing "Alice" to
                // "alice" still unsubscribes and resubscribes.
                if (newLink == link)
                    return;

                var oldLink = link;
                // Unsubscribe must run while link still holds the old value, because
                // UnsubscribeTraderExe skips any login that does not match the current link; with
                // the new value in place, Unsubscribe's draining loop would never empty the
                // dictionary. Example: moving from "alice" to "bob" first removes alice's service
                // and states, then raises LinkChanged("alice", "bob"), then subscribes bob's.
                Unsubscribe();
                link = newLink;
                RaiseLinkChanged(oldLink, newLink);
                Subscribe();
            }
        }

        /// <summary>
        /// Always throws, so this service can only serve as a link source and can never be attached
        /// to a parent.
        /// </summary>
        void ILinkableService<string>.SetParent(ILinkableService<string> parent)
        {
            throw new NotSupportedException($"Unable to set parent: {GetType().FullName} is not a proxy service");
        }

        /// <summary>
        /// Called only from SetLink, with dataSync held.
        /// </summary>
        private void Subscribe()
        {
            logger.Info("Subscribing {0}...", link.SafeSurround());

            if (string.IsNullOrEmpty(link))
                return;

            if (currentUserService.IsManagerOrFailSync())
            {
                // Hands the router the subscribe/unsubscribe pair, which Unsubscribe removes
                // again; each callback filters by the current link itself.
                executionServiceRouter.AddEngaged(SubscribeTraderExe, UnsubscribeTraderExe);

                // Every contained user whose login matches the link case-insensitively, or every
                // user for "*", has all its states subscribed. Example: link "Bob" matches login
                // "bob".
                foreach (var login in Registry.ContainedUsers)
                    if (link == AllTraders || login?.ToLowerInvariant() == link.ToLowerInvariant())
                        SubscribeTraderSts(login);
            }
            else
            {
                // The own execution service is subscribed only when the link names the current
                // login, but the linked login's states are subscribed in any case, with the link
                // passed as-is, including "*".
                var currentLogin = currentUserService.GetLoginOrFailSync().ToLowerInvariant();

                if (this.link?.ToLowerInvariant() == currentLogin)
                {
                    logger.Info("Subscribing exe service for {0}", currentLogin);
                    // The login is passed lowercased, which matches how SubscribeTraderExe
                    // compares and keys it.
                    SubscribeTraderExe(currentLogin, executionServiceRouter.FindOrAddCurrentTraderExecutionService());
                }

                logger.Info("Subscribing STS for {0}", link.SafeSurround());
                SubscribeTraderSts(link);
            }
        }

        private void SubscribeTraderSts(string traderId)
        {
            foreach (var state in Registry.GetAllByUserId(traderId))
                SubscribeSts(state);
        }

        private void Unsubscribe()
        {
            logger.Info("Unsubscribing {0}...", link.SafeSurround());
            // Runs before the empty-link check, so the router pair is dropped even when nothing
            // else was subscribed.
            executionServiceRouter.RemoveEngaged(SubscribeTraderExe, UnsubscribeTraderExe);

            if (string.IsNullOrEmpty(link))
                return;

            // Each pass removes the first remaining key through UnsubscribeTraderExe, which also
            // detaches its handlers; this only terminates while link still matches those keys.
            while (subscribedExecutionServices.Count > 0)
            {
                var login = subscribedExecutionServices.Keys.First();
                logger.Info("Unsubscribing exe service for {0}...", login);
                UnsubscribeTraderExe(login);
            }

            // UnsubscribeSts removes one entry per pass, so this loop empties the dictionary.
            while (subscribedTraderStates.Count > 0)
            {
                var state = subscribedTraderStates.Values.First();
                logger.Info("Unsubscribing STS {0}", state.SegmentMarketAndLogin);
                UnsubscribeSts(state);
            }
        }

        /// <summary>
        /// loweredLogin must already be lowercase, since only link is lowercased for the
        /// comparison; with "*", every login passes. When GetOrAdd reports the key already present,
        /// the method returns, so a repeated call for one login never attaches handlers twice, and
        /// the first service given for that login is the one kept.
        /// </summary>
        private void SubscribeTraderExe(string loweredLogin, IExecutionService service)
        {
            if (link != AllTraders && link?.ToLowerInvariant() != loweredLogin)
            {
                logger.Info("Skipped subscription of exeservice {0} because we linked to another user {1}",
                    loweredLogin, link.SafeSurround());
                return;
            }

            bool isCreated;
            subscribedExecutionServices.GetOrAdd(loweredLogin, l => service, out isCreated);

            if (!isCreated)
            {
                logger.Info("Already subscribed on exe service {0}", loweredLogin);
                return;
            }

            // UnsubscribeTraderExe removes these same method groups, relying on delegate equality
            // to detach them.
            service.PositionChanged += positionChangedSource.RaiseEvent;
            service.OrderUpdated += orderUpdatedSource.RaiseEvent;
            service.OrderExecutionArrived += orderExecutionArrivedSource.RaiseEvent;
        }

        /// <summary>
        /// Applies the same link filter as SubscribeTraderExe; a login that is not subscribed only
        /// produces a log entry.
        /// </summary>
        private void UnsubscribeTraderExe(string loweredLogin)
        {
            if (link != AllTraders && link?.ToLowerInvariant() != loweredLogin)
            {
                logger.Info("Skipped unsubscription from exeservice {0} because we linked to another user {1}",
                    loweredLogin, link.SafeSurround());
                return;
            }

            IExecutionService service;
            if (!subscribedExecutionServices.TryRemove(loweredLogin, out service))
            {
                logger.Info("Already unsubscribed from exeservice {0}", loweredLogin);
                return;
            }

            service.PositionChanged -= positionChangedSource.RaiseEvent;
            service.OrderUpdated -= orderUpdatedSource.RaiseEvent;
            service.OrderExecutionArrived -= orderExecutionArrivedSource.RaiseEvent;
        }

        /// <summary>
        /// Duplicate keys are ignored, so a state offered both by Subscribe and by OnStsCreated is
        /// attached only once.
        /// </summary>
        private void SubscribeSts(IClientTraderState state)
        {
            if (subscribedTraderStates.ContainsKey(state.SegmentMarketAndLogin))
            {
                logger.Info("Already subscribed on STS {0}", state.SegmentMarketAndLogin);
                return;
            }

            subscribedTraderStates.Add(state.SegmentMarketAndLogin, state);
            // Only PositionUpdated is observed, and it is turned into PositionUnrealizedChanged.
            state.PositionUpdated += OnSegmentTraderStatePositionUnrealizedUpdated;
            logger.Info("Subscribed on STS {0}", state.SegmentMarketAndLogin);
        }

        private void UnsubscribeSts(IClientTraderState state)
        {
            if (!subscribedTraderStates.ContainsKey(state.SegmentMarketAndLogin))
            {
                logger.Info("Already unsubscribed from STS {0}", state.SegmentMarketAndLogin);
                return;
            }

            subscribedTraderStates.Remove(state.SegmentMarketAndLogin);
            state.PositionUpdated -= OnSegmentTraderStatePositionUnrealizedUpdated;
        }

        /// <summary>
        /// sender must be the IClientTraderState that raised the event, because it is cast
        /// directly; the unrealized values for e.Symbol are read back from that state rather than
        /// taken from the args.
        /// </summary>
        private void OnSegmentTraderStatePositionUnrealizedUpdated(object sender, PositionUnrealizedUpdatedEventArgs e)
        {
            var state = (IClientTraderState)sender;
            positionUnrealizedChangedSource.RaiseEvent(
                new PositionUnrealizedChangedEventArgs(state.GetPositionUnrealizedValues(e.Symbol)));
        }

        #endregion Implementation of ILinkableService<in string>

        /// <summary>
        /// Runs under dataSync, so it cannot interleave with SetLink or Dispose. TraderName is
        /// compared unchanged against the lowercased link, so for a specific link only a lowercase
        /// name matches: link "Bob" accepts a state named "bob" but not "Bob".
        /// </summary>
        protected override void OnStsCreated(IClientTraderState sts)
        {
            lock (dataSync)
            {
                if (disposed)
                    return;

                if (string.IsNullOrEmpty(sts.TraderName))
                    return;

                if (link != AllTraders && sts.TraderName != link?.ToLowerInvariant())
                    return;

                SubscribeSts(sts);
            }
        }

        #region Implementation of IExecutionQueryService

        /// <summary>
        /// Concatenates the positions of every subscribed state into a new list, so later
        /// subscription changes do not alter what the caller holds.
        /// </summary>
        public ICollection<IReadonlyPosition> GetPositions()
        {
            lock (dataSync)
            {
                var result = new List<IReadonlyPosition>();
                foreach (var state in subscribedTraderStates.Values)
                    result.AddRange(state.Positions);
                return result; // immutable objects, no need to clone
            }
        }

        /// <summary>
        /// A single login is needed to build the lookup key, so "*" or an empty link gives null.
        /// The key uses the market parsed from the ticker and the link as stored, not lowercased.
        /// </summary>
        public IReadonlyPosition FindPosition(Guid segmentId, string ticker)
        {
            if (link == AllTraders || string.IsNullOrEmpty(link))
                return null;

            var market = SymbolUtils.GetMarket(ticker);
            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, link); // no need in stock

            lock (dataSync)
            {
                IClientTraderState state;
                if (!subscribedTraderStates.TryGetValue(segmentMarketAndLogin, out state))
                {
                    logger.Info("No STS found for query {0} {1} {2}", link, segmentId, ticker);
                    return null;
                }

                return state.FindPosition(ticker); // immutable objects, no need to clone
            }
        }

        /// <summary>
        /// Unlike FindPosition, the trader is given explicitly, so this also works under "*"; a
        /// miss logs a warning and returns null.
        /// </summary>
        public PositionUnrealized FindPositionUnrealized(string traderId, Guid segmentId, string ticker)
        {
            var market = SymbolUtils.GetMarket(ticker);
            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId); // no need in stock

            lock (dataSync)
            {
                IClientTraderState state;
                if (!subscribedTraderStates.TryGetValue(segmentMarketAndLogin, out state))
                {
                    logger.Warn("No STS found for query {0} {1} {2}", traderId, segmentId, ticker);
                    return null;
                }

                return state.GetPositionUnrealizedValues(ticker); // immutable objects, no need to clone
            }
        }

        public ICollection<IReadonlyOrder> GetOrders()
        {
            lock (dataSync)
            {
                var result = new List<IReadonlyOrder>();
                foreach (var state in subscribedTraderStates.Values)
                    result.AddRange(state.Orders);
                return result; // immutable objects, no need to clone
            }
        }

        /// <summary>
        /// Returns an empty list, never null, for "*", an empty link or an unknown state; otherwise
        /// only active orders whose Symbol equals ticker exactly are returned.
        /// </summary>
        public ICollection<IReadonlyOrder> GetActiveOrders(Guid segmentId, string ticker)
        {
            if (link == AllTraders || string.IsNullOrEmpty(link))
                return new List<IReadonlyOrder>();

            var market = SymbolUtils.GetMarket(ticker);
            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, link); // no need in stock
            lock (dataSync)
            {
                IClientTraderState state;
                if (!subscribedTraderStates.TryGetValue(segmentMarketAndLogin, out state))
                {
                    logger.Trace("No STS found for query {0} {1} {2}", link, segmentId, market);
                    return new List<IReadonlyOrder>();
                }

                return state.Orders.Where(x => x.IsActive && x.Symbol == ticker).ToList(); // immutable objects, no need to clone
            }
        }

        public ICollection<IReadonlyExecution> GetExecutions()
        {
            lock (dataSync)
            {
                var result = new List<IReadonlyExecution>();
                foreach (var state in subscribedTraderStates.Values)
                    result.AddRange(state.Executions);
                return result; // immutable objects, no need to clone
            }
        }

        #endregion Implementation of IExecutionQueryService
    }
}
