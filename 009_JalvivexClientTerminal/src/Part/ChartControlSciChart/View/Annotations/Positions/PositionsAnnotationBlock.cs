/*
 * Keeps at most one position line on a chart panel, for the signed-in user's position in the
 * chart's ticker and segment. It shows the line only while IsPositionAnnotationVisible is set and
 * the panel has a main series. Changes to the panel's series or chart settings re-run Update,
 * which subscribes or unsubscribes. While subscribed, position-changed events add, update or
 * remove the line, and unrealized-changed events refresh its unrealized value. All annotation
 * changes go through _uiResolver, which is obtained from the context-resolution setup.
 */
using Jalvivex.Risks.TraderState;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions
{
    public class PositionsAnnotationBlock : ZIndexMaintainingAnnotationBlock, IDisposable, IPositionsAnnotationBlockBg, IPositionsAnnotationBlockUi
    {
        private readonly PanelLayerContext _context;
        private readonly IDispatcherProvider _uiDispatcher;

        private readonly ILinkableExecutionQueryService _linkableExecutionQueryService;
        private readonly IExecutionServiceRouter _executionServiceRouter;
        private readonly ICurrentUserService _currentUserService;
        private readonly ITradeStateProvider _tradeStateProvider;

        /// <summary>
        /// The single line currently shown, or null. Every add path either removes the existing
        /// line first or runs only when this is null.
        /// </summary>
        private PositionAnnotationViewModel _positionAnnotation;

        private readonly IPositionsAnnotationBlockUi _uiResolver;
        private readonly IPositionsAnnotationBlockBg _backgroundResolver;
        private readonly IDisposable _contextResolverHandle;
        /// <summary>
        /// Makes Subscribe and Unsubscribe idempotent, so Update can call them on every settings
        /// change without attaching handlers twice.
        /// </summary>
        private bool _isSubscribed;

        private IExecutionService _currentTraderExecutionService;

        private double _lotSize;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public PositionsAnnotationBlock(IDispatcherProvider uiDispatcher,
            PanelLayerContext context,
            IExecutionServiceRouter executionServiceRouter,
            ICurrentUserService currentUserService,
            ITradeStateProvider tradeStateProvider,
            ILinkableExecutionQueryService linkableExecutionQueryService,
            int zIndex)
            : base(zIndex)
        {
            // Provides the resolvers through which this class reaches its own
            // IPositionsAnnotationBlockUi members; it never calls those explicit members directly.
            _contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out _uiResolver, out _backgroundResolver);
            _uiDispatcher = uiDispatcher;
            _context = context;
            _executionServiceRouter = executionServiceRouter;
            _currentUserService = currentUserService;
            _tradeStateProvider = tradeStateProvider;
            _linkableExecutionQueryService = linkableExecutionQueryService;

            _linkableExecutionQueryService.Link = _currentUserService.GetLoginOrFailSync();

            // Defaults to 1.0 so prices and quantities pass through unchanged. It is set before
            // Update, because Update may create a line that already uses LotSize.
            _lotSize = 1.0;

            // Update runs before the settings handlers are attached, so the initial state comes
            // from this call rather than from an event.
            Update();

            _context.PanelSettings.Series.CollectionChanged += OnSeriesCollectionChanged;
            _context.ChartSettings.PropertyChanged += OnChartSettingsPropertyChanged;
        }

        public static PositionsAnnotationBlock Create(IDispatcherProvider uiDispatcher, PanelLayerContext context, int zIndex)
        {
            // Builds the block through the proxy creator. zIndex and context are passed by their
            // constructor parameter names; the other constructor parameters are left out of the
            // dictionary.
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<PositionsAnnotationBlock, IPositionsAnnotationBlockUi, IPositionsAnnotationBlockBg>(uiDispatcher,
                new System.Collections.Generic.Dictionary<string, object>
                {
                    {"zIndex", zIndex},
                    {"context", context}
                });
        }

        public void Dispose()
        {
            // Unsubscribe also removes any shown line, so only the settings handlers are left to
            // detach here.
            Unsubscribe();

            _context.PanelSettings.Series.CollectionChanged -= OnSeriesCollectionChanged;
            _context.ChartSettings.PropertyChanged -= OnChartSettingsPropertyChanged;
        }

        public double LotSize
        {
            get => _lotSize;
            // Stores the value and rescales any shown line. For example, setting 100 moves a raw
            // average of 0.5 to 50 on the chart.
            set
            {
                _lotSize = value;
                _uiResolver.UpdateAnnotationLotSize();
            }
        }

        void IPositionsAnnotationBlockUi.AddAnnotation(IReadonlyPosition position)
        {
            // Overwrites the field reference, so callers must remove any existing line first to
            // keep one line in ItemCollection.
            _positionAnnotation = new PositionAnnotationViewModel(position, LotSize);

            ItemCollection.Add(_positionAnnotation);
        }

        void IPositionsAnnotationBlockUi.RemoveAnnotation()
        {
            ItemCollection.Remove(_positionAnnotation);
            _positionAnnotation = null;
        }

        void IPositionsAnnotationBlockUi.UpdateAnnotationLotSize()
        {
            _positionAnnotation?.UpdateLotSize(LotSize);
        }

        /// <summary>
        /// Called only while _positionAnnotation is non-null. OnExecutionServicePositionChanged
        /// adds instead when it is null.
        /// </summary>
        void IPositionsAnnotationBlockUi.UpdateAnnotation(Position position)
        {
            _positionAnnotation.Update(position, LotSize);
        }


        /// <summary>
        /// Asks the router lazily and caches the first non-null result; a null result is asked for
        /// again on the next access.
        /// </summary>
        private IExecutionService CurrentTraderExecutionService
        {
            get
            {
                return _currentTraderExecutionService ?? (_currentTraderExecutionService = _executionServiceRouter.FindOrAddCurrentTraderExecutionService());
            }
        }

        private void Subscribe()
        {
            if (_isSubscribed)
                return;
            _isSubscribed = true;

            // Draws the current position before events are hooked, so the line reflects the state
            // at subscription time.
            TickerOrSegmentUpdate();

            _linkableExecutionQueryService.PositionUnrealizedChanged += OnExecutionServicePositionUnrealizedChanged;

            if (CurrentTraderExecutionService != null)
            {
                CurrentTraderExecutionService.PositionChanged += OnExecutionServicePositionChanged;
            }
        }

        private void Unsubscribe()
        {
            if (!_isSubscribed)
                return;
            _isSubscribed = false;

            // The line is removed when hiding, so a stale position is not left on the chart.
            if (_positionAnnotation != null)
            {
                _uiResolver.RemoveAnnotation();
            }

            _linkableExecutionQueryService.PositionUnrealizedChanged -= OnExecutionServicePositionUnrealizedChanged;

            if (CurrentTraderExecutionService != null)
            {
                CurrentTraderExecutionService.PositionChanged -= OnExecutionServicePositionChanged;
            }
        }

        private void TickerOrSegmentUpdate()
        {
            var settings = _context.ChartSettings;
            var ticker = settings.Ticker;
            var segmentId = settings.SegmentId;

            // Nothing is looked up until both a segment and a ticker are set.
            if (Guid.Empty == segmentId || string.IsNullOrEmpty(ticker))
                return;

            // The old line goes before the new lookup, so a ticker or segment switch never shows
            // the previous instrument's position.
            if (_positionAnnotation != null)
            {
                _uiResolver.RemoveAnnotation();
            }

            var tickerMarket = SymbolUtils.GetMarket(ticker);

            // An unrecognised market is logged, and no line is shown for that ticker.
            if (tickerMarket == Config.Enums.MajorMarkets.Unknown)
            {
                Logger.Info("Entered ticker {0} for unknown market. Position could not be shown on chart", ticker);
                return;
            }

            var position = _tradeStateProvider.FindPosition(_currentUserService.GetLoginOrFailSync(), ticker, segmentId);

            // With no position yet, nothing is drawn until a later position-changed event adds the
            // line.
            if (position != null)
            {
                _uiResolver.AddAnnotation(position);
            }
        }

        /// <summary>
        /// The line is shown only when both conditions hold. Visible with no main series, or not
        /// visible at all, leads to Unsubscribe.
        /// </summary>
        private void Update()
        {
            if (_context.ChartSettings.IsPositionAnnotationVisible)
            {
                if (_context.PanelSettings.Series.Any(x => x.IsMain))
                {
                    Subscribe();
                    return;
                }
            }
            Unsubscribe();
        }

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Update();
        }

        private void OnChartSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A ticker or segment change redraws only in the visible state with a main series;
            // otherwise Update has already left the block unsubscribed.
            if (e.PropertyName == "Ticker" || e.PropertyName == "SegmentId")
            {
                if (_context.ChartSettings.IsPositionAnnotationVisible)
                {
                    if (_context.PanelSettings.Series.Any(x => x.IsMain))
                    {
                        TickerOrSegmentUpdate();
                    }
                }
            }

            // A visibility change goes through Update, which subscribes or unsubscribes as a
            // whole.
            if (e.PropertyName == "IsPositionAnnotationVisible")
            {
                Update();
            }
        }

        private void OnExecutionServicePositionUnrealizedChanged(object sender, PositionUnrealizedChangedEventArgs e)
        {
            var settings = _context.ChartSettings;
            var ticker = settings.Ticker;
            var segmentId = settings.SegmentId;
            var unrealized = e.Unrealized;

            // Unrealized updates for other segments or symbols are ignored; the symbol is compared
            // as an exact string.
            if (unrealized.SegmentId != segmentId || unrealized.Symbol != ticker)
                return;

            if (_positionAnnotation == null)
                return;

            _positionAnnotation.UpdateUnrealized(unrealized.Unrealized);
        }

        /// <summary>
        /// Positions outside the chart's ticker and segment are ignored.
        /// </summary>
        private void OnExecutionServicePositionChanged(object sender, PositionChangedEventArgs e)
        {
            var position = e.Position;
            var settings = _context.ChartSettings;
            if (position.SegmentId != settings.SegmentId || position.Symbol != settings.Ticker)
                return;
            // A flat position clears the line, whether or not one was shown.
            if (position.PositionSide == Common.Transport.Tcp.Messages.Data.PositionSide.Flat)
            {
                _uiResolver.RemoveAnnotation();
                return;
            }

            // The first non-flat update for this instrument creates the line; later updates move
            // it.
            if (_positionAnnotation == null)
            {
                _uiResolver.AddAnnotation(position);
                return;
            }

            _uiResolver.UpdateAnnotation(position);
        }
    }
}
