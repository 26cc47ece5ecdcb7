/*
 * Abstract WPF view model for a filterable positions grid, built through a context-checking proxy
 * that routes calls to UI-side or background-side interfaces. ApplyServices stores the services,
 * subscribes to position, unrealized and reset events, and loads existing positions on the
 * background side. Background handlers look up rows by trader, segment and symbol, then pass
 * inserts and removals to the UI side. The UI side keeps the key index, the visible collection and
 * level 1 warm-up subscriptions in step. In open-positions mode, flat positions are removed
 * instead of shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Filter;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Risks.TraderState;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using Castle.Core;
using NLog;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    /// <summary>
    /// Castle interceptors see only virtual members of a class proxy, so only members such as
    /// SelectedItem and Settings pass through the auto-notify interceptor.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class PositionsControlWpfViewModel : ThrottlingFilterableControlViewModel<PositionRow>, IPositionsControlWpfViewModelUI, IFilterableUI, IPositionsControlWpfViewModelBg
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The two resolvers are this object seen through interfaces whose calls run in the UI or
        /// background context; contextResolverHandle tears that setup down.
        /// </summary>
        private readonly IPositionsControlWpfViewModelUI uiResolver;
        private readonly IPositionsControlWpfViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;

        private readonly ObservableCollection<PositionRow> positions;
        /// <summary>
        /// Keyed by lowercased trader id, segment and symbol; only the UI-side insert and remove
        /// methods change it, while background handlers read it.
        /// </summary>
        private readonly Dictionary<UserIdSegmentIdAndSymbol, PositionRow> rowsDictionary = new Dictionary<UserIdSegmentIdAndSymbol, PositionRow>();
        private ITickerInfoProvider tickerInfoProvider;
        private PositionsTableMode positionsTableMode;
        private ILevel1PushProvider level1Provider;
        private ILinkableExecutionQueryService executionQueryService;
        private ICurrentUserService currentUserService;
        private IPositionsControlSettingsFrontend settings;
        private IResetExecutionService resetExecutionService;
        private readonly PositionsCollectionView positionsCollectionView;
        private IParametersProvider<ImmutableTradingParameters> traderParametersProvider;
        private INativeAccountIdProvider nativeAccountIdProvider;
        private ExecutionWarmUpService executionWarmUpService;

        /// <summary>
        /// Instances come from Create, whose proxy creator supplies both context checkers.
        /// </summary>
        protected PositionsControlWpfViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher)
        {
            this.contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, uiContextChecker, backgroundContextChecker, out this.uiResolver, out this.backgroundResolver);
            this.positions = new ObservableCollection<PositionRow>();
            this.positionsCollectionView = new PositionsCollectionView(positions);
        }

        public static PositionsControlWpfViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<PositionsControlWpfViewModel, IPositionsControlWpfViewModelUI, IPositionsControlWpfViewModelBg>(uiDispatcher);
        }

        public virtual PositionRow SelectedItem { get; set; }

        public virtual IPositionsControlSettingsFrontend Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Reached through uiResolver, so the filter is applied to the collection view in the UI
        /// context.
        /// </summary>
        void IFilterableUI.SetFilter(string filter)
        {
            this.SetFilter(filter, positionsCollectionView);
        }

        protected override void OnFilterRequired(FilterChangedEventArgs e)
        {
            uiResolver.SetFilter(e.Filter);
        }

        /// <summary>
        /// Each name set here is a variable a filter expression can reference for the row being
        /// tested; other row fields are not visible to filters.
        /// </summary>
        protected override void SetExpressionParameters(NCalc.Expression expression, PositionRow row)
        {
            expression.Parameters["Account"] = row.Account;
            expression.Parameters["Ticker"] = row.Ticker;
            expression.Parameters["Market"] = row.Market;
            expression.Parameters["SegmentId"] = row.SegmentId;
            expression.Parameters["PosSide"] = row.PosSide;
            expression.Parameters["NativeAccountId"] = row.NativeAccountId;
            expression.Parameters["ExecutionServer"] = row.ExecutionServer;
            expression.Parameters["CompanyName"] = row.CompanyName;
        }

        public ObservableCollection<PositionRow> Positions
        {
            get { return this.positions; }
        }

        public void ApplySettings(IPositionsControlSettingsFrontend newsettings)
        {
            backgroundResolver.ApplySettingsImpl(newsettings);
        }

        public void SetTickerSelection(Guid segmentId, string ticker)
        {
            uiResolver.SetTickerSelectionImpl(segmentId, ticker);
        }

        /// <summary>
        /// Selects the first row that matches both ticker and segment, or clears the selection when
        /// none matches; for example, the right ticker in another segment leaves SelectedItem null.
        /// </summary>
        void IPositionsControlWpfViewModelUI.SetTickerSelectionImpl(Guid segmentId, string ticker)
        {
            foreach (var item in positions)
            {
                if (item.Ticker != ticker || item.SegmentId != segmentId) continue;
                SelectedItem = item;
                return;
            }
            SelectedItem = null;
        }

        /// <summary>
        /// False until ApplyServices supplies the user service and re-raises this property.
        /// </summary>
        public bool IsManager
        {
            get
            {
                if (currentUserService == null)
                {
                    return false;
                }
                return currentUserService.IsManagerOrFailSync();
            }
        }

        public PositionsCollectionView PositionsView
        {
            get { return positionsCollectionView; }
        }

        /// <summary>
        /// Settings has no setter, so the change notification is raised here after the field is
        /// written.
        /// </summary>
        void IPositionsControlWpfViewModelBg.ApplySettingsImpl(IPositionsControlSettingsFrontend newsettings)
        {
            settings = newsettings;
            this.RaisePropertyChanged(() => this.Settings);
        }

        /// <summary>
        /// Updates only rows that already exist; an unrealized change for an unknown key is
        /// dropped, because rows are created only by position updates.
        /// </summary>
        void IPositionsControlWpfViewModelBg.OnExecutionQueryServicePositionUnrealizedChanged(object sender, PositionUnrealizedChangedEventArgs e)
        {
            PositionRow row;
            rowsDictionary.TryGetValue(new UserIdSegmentIdAndSymbol(e.Unrealized.TraderId, e.Unrealized.SegmentId, e.Unrealized.Symbol),out row);
            if (row != null)
            {
                row.SetUnrealizedData(e.Unrealized);
            }
        }

        /// <summary>
        /// Every service is stored before subscribing, because the handlers and the UI-side insert
        /// and remove methods read these fields.
        /// </summary>
        public void ApplyServices(ILevel1PushProvider level1Provider, ILinkableExecutionQueryService executionQueryService, PositionsTableMode mode, IResetExecutionService resetExecutionService,
                                                             IParametersProvider<ImmutableTradingParameters> traderParametersProvider, ICurrentUserService currentUserService, INativeAccountIdProvider nativeAccountIdProvider, ITickerInfoProvider tickerInfoProvider,
                                                             ExecutionWarmUpService executionWarmUpService)
        {
            positionsTableMode = mode;
            this.level1Provider = level1Provider;
            this.executionQueryService = executionQueryService;
            this.resetExecutionService = resetExecutionService;
            this.traderParametersProvider = traderParametersProvider;
            this.nativeAccountIdProvider = nativeAccountIdProvider;
            this.currentUserService = currentUserService;
            this.tickerInfoProvider = tickerInfoProvider;
            this.executionWarmUpService = executionWarmUpService;
            // IsManager reads currentUserService, which was null before this call.
            this.RaisePropertyChanged(() => this.IsManager);

            // Change events are subscribed before the existing positions are loaded; both run in
            // order on the background thread, so a change that arrives during the load is applied
            // afterwards by the handler and overwrites the loaded values.
            executionQueryService.PositionChanged += backgroundResolver.OnExecutionQueryServicePositionChanged;
            executionQueryService.PositionUnrealizedChanged += backgroundResolver.OnExecutionQueryServicePositionUnrealizedChanged;
            resetExecutionService.ExecutionReset += backgroundResolver.OnResetExecutionServiceExecutionQueryReset;
            backgroundResolver.LoadExistingPosition();
        }

        /// <summary>
        /// Handlers are detached first; the null checks cover a view model disposed before
        /// ApplyServices ran.
        /// </summary>
        public override void Dispose()
        {
            if (executionQueryService != null)
            {
                executionQueryService.PositionChanged -= backgroundResolver.OnExecutionQueryServicePositionChanged;
                executionQueryService.PositionUnrealizedChanged -= backgroundResolver.OnExecutionQueryServicePositionUnrealizedChanged;
            }
            if (resetExecutionService != null)
            {
                resetExecutionService.ExecutionReset -= backgroundResolver.OnResetExecutionServiceExecutionQueryReset;
            }

            positionsCollectionView.Dispose();
            contextResolverHandle.Dispose();
            // Releases the warm-up subscription of each row still indexed, balancing the subscribe
            // done in InsertPosition.
            foreach (var posRow in rowsDictionary.Values)
            {
                executionWarmUpService.UnsubscribeLevel1FromServers(posRow.Account, posRow.SegmentId, posRow.Ticker);
            }
            base.Dispose();
        }

        /// <summary>
        /// Seeds rows from current positions; a position with no unrealized data is skipped here
        /// and gets a row only from a later PositionChanged event.
        /// </summary>
        void IPositionsControlWpfViewModelBg.LoadExistingPosition()
        {
            var positionsEnumerator = executionQueryService.GetPositions();
            logger.Info("Existing positions: {0}", positionsEnumerator.SafeSurroundAndJoin(", ", "[", "]"));
            
            foreach (var position in positionsEnumerator)
            {
                PositionUnrealized unrealized = executionQueryService.FindPositionUnrealized(position.TraderId, position.SegmentId, position.Symbol);
                if (unrealized != null)
                {
                    UpdatePosition(position, unrealized);
                }
            }
        }

        /// <summary>
        /// Removes each row of the reset market whose account is among the reset trader ids, and
        /// leaves the others.
        /// </summary>
        void IPositionsControlWpfViewModelBg.OnResetExecutionServiceExecutionQueryReset(object sender, ExecutionResetEventArgs e)
        {
            for (int i = 0; i < positions.Count;)
            {
                var position = positions[i];
                // The account is lowercased before the lookup, so LoweredTraderIds must hold
                // lowercase ids for a match.
                if (position.Market != e.Market || !e.LoweredTraderIds.Contains(position.Account.ToLowerInvariant()))
                {
                    i++;
                    continue;
                }
                // i is not advanced after a removal, because the next row then takes index i; with
                // rows A, B, C and B reset, i stays 1 and C is examined next.
                uiResolver.RemovePositionAt(i, position);
                logger.Trace("Position has been removed due to the market reset: [{0}:{1}:{2}:{3}:{4}:{5}]", position.Ticker, position.PosSide, position.Qnty, position.RealizedGross, position.TotalQnty, position.Account);
            }
        }

        void IPositionsControlWpfViewModelBg.OnExecutionQueryServicePositionChanged(object sender, PositionChangedEventArgs e)
        {
            UpdatePosition(e.Position, e.UnrealizedValues);
        }

        /// <summary>
        /// Shared by the initial load and PositionChanged. It finds the row by key, handles flat
        /// positions, creates and inserts a row for a new key, then refreshes the realized and
        /// unrealized data.
        /// </summary>
        private void UpdatePosition(IReadonlyPosition message, PositionUnrealized unreal)
        {
            PositionRow row;
            rowsDictionary.TryGetValue(new UserIdSegmentIdAndSymbol(message.TraderId, message.SegmentId, message.Symbol), out row);
            // In other table modes, flat positions fall through and are created or updated like
            // any other position.
            if (message.PositionSide == PositionSide.Flat &&
                positionsTableMode == PositionsTableMode.OpenPositions)
            {
                if (row != null)
                {
                    uiResolver.RemovePosition(row);
                    logger.Info("Position has been removed: {0}", message);
                }
                // This also runs after a removal, so a removed flat position logs both messages.
                logger.Info("Flat position skipped: {0}", message);
                return;
            }
            if (row == null)
            {
                // A new row needs trading parameters for its execution server; without them the
                // position is logged and not shown.
                var traderParameters = traderParametersProvider.FindParameters(message.TraderId, message.SegmentId);
                if (traderParameters == null)
                {
                    logger.Error("TraderParameters can not be null!");
                    return;
                }
                string nativeAccountId;
                // A missing native account id does not block the row; the row shows the localized
                // Error text instead.
                if (!nativeAccountIdProvider.TryGetNativeAccountId(message.TraderId, message.SegmentId, out nativeAccountId))
                {
                    nativeAccountId = Strings.T("Error");
                }
                var market = SymbolUtils.GetMarket(message.Symbol);
                row = PositionRow.Create(message.Symbol, message.TraderId, tickerInfoProvider.FindTickerDescription(message.Symbol)?.Name, message.SegmentId,
                                         new SizesPricesFormatter(true), traderParameters.ExecutionServer, nativeAccountId, message.Market);

                // The quote callback writes into the new row; the row is inserted on the next line
                // whether or not a quote has arrived.
                level1Provider.FindLevel1Quote(message.Symbol, (ticker, quote) => row.Set(quote));
                uiResolver.InsertPosition(row);
                logger.Info("New position has been added: {0}", message);
            }
            // Runs for both new and existing rows, so each update overwrites the realized and
            // unrealized figures.
            row.SetRealizedData(message);
            row.SetUnrealizedData(unreal);
        }

        /// <summary>
        /// Keeps the warm-up subscription, key index and visible collection in step; the key is
        /// rebuilt from the row's account and lowercased again, so it matches the key used on
        /// insert.
        /// </summary>
        void IPositionsControlWpfViewModelUI.RemovePosition(PositionRow row)
        {
            executionWarmUpService.UnsubscribeLevel1FromServers(row.Account, row.SegmentId, row.Ticker);
            rowsDictionary.Remove(new UserIdSegmentIdAndSymbol(row.Account, row.SegmentId, row.Ticker));
            positions.Remove(row);
        }

        /// <summary>
        /// Same as RemovePosition, but removes by index, which the reset loop already knows.
        /// </summary>
        void IPositionsControlWpfViewModelUI.RemovePositionAt(int index, PositionRow row)
        {
            executionWarmUpService.UnsubscribeLevel1FromServers(row.Account, row.SegmentId, row.Ticker);
            rowsDictionary.Remove(new UserIdSegmentIdAndSymbol(row.Account, row.SegmentId, row.Ticker));
            positions.RemoveAt(index);   
        }

        /// <summary>
        /// New rows go to the top of the list; the indexer write replaces any row already held
        /// under the same key.
        /// </summary>
        void IPositionsControlWpfViewModelUI.InsertPosition(PositionRow row)
        {
            executionWarmUpService.SubscribeLevel1FromServersIfNeeded(row.Account, row.SegmentId, row.Ticker);
            rowsDictionary[new UserIdSegmentIdAndSymbol(row.Account, row.SegmentId, row.Ticker)] = row;
            positions.Insert(0, row);
        }
    }

    /// <summary>
    /// Compares user ids without regard to case, because the constructor lowercases them with the
    /// invariant culture, while segment and symbol must match exactly. For example, Trader1/AAA
    /// equals trader1/AAA in the same segment but not trader1/aaa. A null user id throws in the
    /// constructor.
    /// </summary>
    public struct UserIdSegmentIdAndSymbol
    {
        private readonly string userId;
        private readonly Guid segmentId;
        private readonly string symbol;

        public UserIdSegmentIdAndSymbol(string userId, Guid segmentId, string symbol)
        {
            this.userId = userId.ToLowerInvariant();
            this.segmentId = segmentId;
            this.symbol = symbol;
        }

        public bool Equals(UserIdSegmentIdAndSymbol other)
        {
            return segmentId.Equals(other.segmentId) && string.Equals(symbol, other.symbol) && string.Equals(userId, other.userId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return obj is UserIdSegmentIdAndSymbol && Equals((UserIdSegmentIdAndSymbol) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the three fields with multiplier 397 in unchecked arithmetic so overflow
                // wraps; null fields contribute 0, so a default instance hashes without throwing.
                return ((segmentId.GetHashCode()*397) ^ (symbol != null ? symbol.GetHashCode() : 0))*397 ^
                       (userId != null ? userId.GetHashCode() : 0);
            }
        }

        public string UserId
        {
            get { return userId; }
        }

        public Guid SegmentId
        {
            get { return segmentId; }
        }

        public string Symbol
        {
            get { return symbol; }
        }

        public override string ToString()
        {
            return string.Format("UserId: {0}, SegmentId: {1}, Symbol: {2}", userId, segmentId, symbol) ;
        }
    }
}
