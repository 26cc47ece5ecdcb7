/*
 * Keeps a price ladder for the linked ticker in the QuotesPileModel base and feeds it from market
 * and execution events. Level 1 and execution events reach the explicit background-interface
 * methods through the background resolver, while the level 2 handlers only record the feed and set
 * a dirty flag that CheckL2Updated clears once per frame before it reads the newest snapshot.
 * Until the first level 1 quote with a positive increment builds the ladder, Initialized is false
 * and order, position and snapshot handling return early. A ticker or trader change clears the
 * remembered order prices, reloads the model and raises TickerChanged through the UI resolver.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    /// <summary>
    /// Ladder model of the linked ticker: level 1 sets its price step, level 2 events mark it dirty
    /// for the presenter's frame timer, and orders and the position are overlaid on its lines.
    /// Updated and TickerChanged are raised on the UI thread, where the pile view handles them.
    /// </summary>
    public class DynamicLevel2ControlViewModel : QuotesPileModel, IDynamicLevel2ControlViewModel, IDragableOrders,
        IDynamicLevel2ControlViewModelUI, IDynamicLevel2ControlViewModelBg
    {
        /// <summary>
        /// Calls through uiResolver reach the UI thread and calls through backgroundResolver reach
        /// the background context; both come from the context resolution set up in the constructor.
        /// </summary>
        private readonly IDynamicLevel2ControlViewModelUI uiResolver;
        private readonly IDynamicLevel2ControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;
        /// <summary>
        /// Last price seen for each order id, so that a moved order can have its old line
        /// recounted; cleared on every rebuild.
        /// </summary>
        private readonly ConcurrentDictionary<string, double> orderPrices = new ConcurrentDictionary<string, double>();

        private ILinkDataService dataService;
        private ITradingModeIdentity tradingModeIdentity;
        private IExecutionServiceRouter executionServiceRouter;
        private ILinkableExecutionQueryService executionQueryService;
        private ILevel2Provider level2Provider;
        private QuotesPileTradingData tradingData;
        /// <summary>
        /// Stored by Init and passed to the base Init only when the first usable level 1 quote
        /// builds the ladder.
        /// </summary>
        private int capacity;
        /// <summary>
        /// Feed of the latest level 2 event, used to choose which snapshot to show when the ticker
        /// has several.
        /// </summary>
        private Exchange feed;
        /// <summary>
        /// 1 when level 2 data has arrived since the last frame, 0 otherwise; it is changed only
        /// through Interlocked, so a mark set by an event thread between frames is not lost.
        /// </summary>
        private int isL2Dirty;

        protected DynamicLevel2ControlViewModel(
            IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            // The resolvers must exist before Init subscribes through them. The default format
            // shows two to four decimals until a level 1 quote gives the ticker's own.
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);
            PriceFormat = "0.00##";
        }

        public static DynamicLevel2ControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            // The constructor is protected; the proxy creator builds the instance with both
            // context interfaces so that the resolvers can route calls.
            return ContextCheckingProxyCreator.Instance.Create<DynamicLevel2ControlViewModel, IDynamicLevel2ControlViewModelUI, IDynamicLevel2ControlViewModelBg>(uiDispatcher);
        }

        public string PriceFormat { get; private set; }

        public bool IsSingleEcn { get; private set; }

        public void Init(ILinkDataService dataService, ITradingModeIdentity tradingModeIdentity, IExecutionServiceRouter managerExecutionService,
            ILinkableExecutionQueryService executionQueryService, ILevel2Provider level2Provider, int capacity)
        {
            this.dataService = dataService;
            this.tradingModeIdentity = tradingModeIdentity;
            this.executionServiceRouter = managerExecutionService;
            this.executionQueryService = executionQueryService;
            this.level2Provider = level2Provider;
            this.capacity = capacity;
            // Trading data is made here, but the ladder is built from it only on the first level 1
            // quote, because the price step is not known before then.
            tradingData = new QuotesPileTradingData(executionQueryService, dataService, tradingModeIdentity);

            dataService.LinkChanged += OnDataServiceLinkChanged;
            dataService.SubscribeLevel1Quote(backgroundResolver.OnDataServiceLevel1Quote);
            // The level 2 handlers are attached directly, not through a resolver; they do no more
            // than note the feed and set the dirty flag.
            dataService.SubscribeLevel2Quotes(OnDataServiceL2QuoteSnapShot, OnDataServiceL2QuoteUpdate);
            executionQueryService.OrderUpdated += backgroundResolver.OnExecutionServiceOrderUpdated;
            executionQueryService.PositionChanged += backgroundResolver.OnExecutionServicePositionChanged;
            executionQueryService.PositionUnrealizedChanged += backgroundResolver.OnExecutionQueryServicePositionUnrealizedChanged;
            executionQueryService.LinkChanged += backgroundResolver.OnExecutionQueryServiceLinkChanged;
        }

        public void Dispose()
        {
            // Init never ran when the view was closed before its presenter attached.
            if (dataService != null)
            {
                dataService.LinkChanged -= OnDataServiceLinkChanged;
                dataService.UnsubscribeLevel1Quote(backgroundResolver.OnDataServiceLevel1Quote);
                dataService.UnsubscribeLevel2Quotes(OnDataServiceL2QuoteSnapShot, OnDataServiceL2QuoteUpdate);
                executionQueryService.OrderUpdated -= backgroundResolver.OnExecutionServiceOrderUpdated;
                executionQueryService.PositionChanged -= backgroundResolver.OnExecutionServicePositionChanged;
                executionQueryService.PositionUnrealizedChanged -= backgroundResolver.OnExecutionQueryServicePositionUnrealizedChanged;
                executionQueryService.LinkChanged -= backgroundResolver.OnExecutionQueryServiceLinkChanged;
            }
            // Disposed whether or not Init ran, since the constructor always sets it up.
            contextResolverHandle.Dispose();
        }

        /// <summary>
        /// Runs on the presenter's frame timer; only the latest book is read, however many level 2
        /// events came since the previous frame.
        /// </summary>
        public void CheckL2Updated()
        {
            // Example: three updates between frames each set the flag to 1; the exchange returns 1
            // once and resets it, so one snapshot read covers all three, and the next frame
            // returns here.
            if (Interlocked.Exchange(ref isL2Dirty, 0) == 0)
            {
                return;
            }
            HandleL2QuoteSnapShot(backgroundResolver.GetLevel2Snapshot());
        }

        protected override void RaiseUpdated()
        {
            // Sends the base class's update through the UI resolver; the UI side then calls
            // base.RaiseUpdated, not this override, so there is no loop.
            uiResolver.RaiseUpdatedInUi();
        }

        private void OnDataServiceLinkChanged(object sender, LinkChangedEventArgs args)
        {
            // Link changes that keep the ticker leave the ladder as it is.
            if (args.TickerChanged)
            {
                backgroundResolver.RebuildModel();
            }
        }

        private void OnDataServiceL2QuoteSnapShot(object sender, L2QuoteSnapShotEventArgs args)
        {
            feed = args.Snapshot.Feed;
            Interlocked.Exchange(ref isL2Dirty, 1);
        }

        private void OnDataServiceL2QuoteUpdate(object sender, L2QuoteUpdateEventArgs args)
        {
            feed = args.Update.Feed;
            Interlocked.Exchange(ref isL2Dirty, 1);
        }

        /// <summary>
        /// The ladder is built on the first level 1 quote of a ticker, which gives its price step.
        /// </summary>
        void IDynamicLevel2ControlViewModelBg.OnDataServiceLevel1Quote(object sender, Level1QuoteEventArgs e)
        {
            var quote = e.Level1Quote;
            PriceFormat = quote.GetQuoteFormat();
            if (!Initialized && quote.PriceIncrement > 0)
            {
                // A zero or negative increment leaves the ladder unbuilt until a later quote
                // brings a usable one.
                Init(tradingData, quote.PriceIncrement, capacity);
                // Level 2 that arrived before the ladder existed may have been flagged and then
                // cleared while no snapshot was returned, so the flag is set again to draw it on
                // the next frame.
                Interlocked.Exchange(ref isL2Dirty, 1);
            }
        }

        /// <summary>
        /// Both the order's new price and the one it was last seen at are recounted, so a moved
        /// order leaves its old line.
        /// </summary>
        void IDynamicLevel2ControlViewModelBg.OnExecutionServiceOrderUpdated(object sender, OrderUpdatedEventArgs e)
        {
            var order = e.Order;
            // Orders for other tickers are ignored, as are all orders before the ladder is built.
            if (!Initialized || order.Symbol != dataService.LinkInfo.Ticker)
            {
                return;
            }

            double oldPrice;
            // Example: an order last seen at 10.05 and now at 10.10 recounts 10.05 and then 10.10;
            // an order seen for the first time or at an unchanged price recounts only its current
            // price.
            if (orderPrices.TryGetValue(order.Id, out oldPrice) && !oldPrice.Equals(order.Price))
            {
                HandleOrderUpdated(oldPrice);
            }
            orderPrices[order.Id] = order.Price;
            HandleOrderUpdated(order.Price);
        }

        void IDynamicLevel2ControlViewModelBg.OnExecutionServicePositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (IsLinkedPosition(e.Position.Symbol, e.Position.SegmentId))
            {
                HandleRealizedPositionChanged(new PositionInfo(e.Position));
            }
        }

        void IDynamicLevel2ControlViewModelBg.OnExecutionQueryServicePositionUnrealizedChanged(object sender, PositionUnrealizedChangedEventArgs e)
        {
            if (IsLinkedPosition(e.Unrealized.Symbol, e.Unrealized.SegmentId))
            {
                HandleUnrealizedPositionChanged(e.Unrealized.Unrealized);
            }
        }

        /// <summary>
        /// Another trader's orders and position are shown, so the whole ladder is built again.
        /// </summary>
        void IDynamicLevel2ControlViewModelBg.OnExecutionQueryServiceLinkChanged(object sender, LinkChangedEventArgs<string> e)
        {
            RebuildModel();
        }

        void IDynamicLevel2ControlViewModelBg.RebuildModel()
        {
            RebuildModel();
        }

        private void RebuildModel()
        {
            // Cleared first so that prices of the previous ticker's or trader's orders are not
            // recounted on the new ladder.
            orderPrices.Clear();
            ReloadModel(dataService.LinkInfo.Ticker);
            uiResolver.OnTickerChangedEvent();
        }

        /// <summary>
        /// Null until the ladder is built, which the model skips.
        /// </summary>
        L2QuoteSnapShot IDynamicLevel2ControlViewModelBg.GetLevel2Snapshot()
        {
            if (!Initialized)
            {
                return null;
            }

            var snapshots = level2Provider.GetLevel2QuoteSnapshotList(dataService.LinkInfo.Ticker);
            // None while the ticker's level 2 is not subscribed (its subscription limit reached).
            if (snapshots == null)
            {
                return null;
            }
            // Exactly one snapshot means a single ECN; an empty list gives false here and null
            // below.
            IsSingleEcn = snapshots.Count == 1;
            // Example: with snapshots from two feeds and the last event from the second, the
            // second is shown; if none matches the last feed, the first one is used.
            return snapshots.FirstOrDefault(snapshot => snapshot.Feed == feed) ?? snapshots.FirstOrDefault();
        }

        private bool IsLinkedPosition(string ticker, Guid segmentId)
        {
            var linkInfo = dataService.LinkInfo;
            // The segment compared is the one the link gives for the current trading mode, so the
            // same ticker in another segment is ignored.
            return Initialized && ticker == linkInfo.Ticker && segmentId == linkInfo.GetSegmentId(tradingModeIdentity.TradingMode);
        }

        void IDynamicLevel2ControlViewModelUI.RaiseUpdatedInUi()
        {
            base.RaiseUpdated();
        }

        void IDynamicLevel2ControlViewModelUI.OnTickerChangedEvent()
        {
            RaiseTickerChanged();
        }

        /// <summary>
        /// Replaces every order still new at fromPrice; a manager has no own service, so theirs go
        /// through the order's trader.
        /// </summary>
        public void MoveOrders(double fromPrice, double toPrice)
        {
            // Orders at fromPrice in any status other than New stay where they are.
            foreach (var order in tradingData.GetActiveLimitOrdersAtPrice(fromPrice).Where(order => order.Status == OrderStatus.New))
            {
                // When there is no current trader service, each order is routed by its own
                // TraderId, so orders of different subordinated traders go to their own services.
                var executionService = executionServiceRouter.FindOrAddCurrentTraderExecutionService()
                    ?? executionServiceRouter.FindOrAddSubordinatedTraderExecutionService(order.TraderId);
                // The trigger price is passed back unchanged; only the limit price moves.
                executionService.ReplaceOrder(order.Id, toPrice, order.TriggerPrice);
            }
        }
    }
}
