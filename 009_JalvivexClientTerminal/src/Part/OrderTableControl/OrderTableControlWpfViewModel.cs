/*
 * Keeps a WPF orders table in step with the execution service: existing orders are loaded once in
 * Init, then each OrderUpdated event adds, refreshes or removes a row, and an ExecutionReset event
 * drops the rows of the reset market and traders. Rows live in the orders collection and in an
 * id-keyed dictionary. The two are changed together, and only through the UI-side members. Work is
 * split between a UI-side interface and a background-side interface; calls to each go through its
 * resolver, made in the constructor. Init must run before events, loading or cancel commands can
 * do anything. The grid binds through a filterable collection view. Cancel, force cancel and
 * replace commands act on the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Filter;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.ClientTerminal.Part.ReplaceOrderForm;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    /// <summary>
    /// Logic for orders table control
    /// </summary>
    public abstract class OrderTableControlWpfViewModel : ThrottlingFilterableControlViewModel<OrdersRow>,
        IOrderTableControlWpfViewModelUI,
        IOrderTableControlWpfViewModelBg
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Calls made through this resolver reach the IOrderTableControlWpfViewModelUI members
        /// under the context that the UI checker guards. All inserts and removals of rows go
        /// through it.
        /// </summary>
        private readonly IOrderTableControlWpfViewModelUI uiResolver;
        
        /// <summary>
        /// Calls made through this resolver reach the IOrderTableControlWpfViewModelBg members
        /// under the background context. The event handlers, loading and cancel work all go through
        /// it.
        /// </summary>
        private readonly IOrderTableControlWpfViewModelBg backgroundResolver;
        
        /// <summary>
        /// Maps an order id to its row, so an update can find the row it should change. It always
        /// holds the same rows as orders, because the Insert and Remove members change both.
        /// </summary>
        private readonly Dictionary<string, OrdersRow> ordersDictionary = new Dictionary<string, OrdersRow>();

        /// <summary>
        /// Releases the context resolution set up in the constructor; Dispose frees it after the
        /// other resources.
        /// </summary>
        private readonly IDisposable contextResolverHandle;
        
        /// <summary>
        /// Newest rows come first, because InsertOrder adds at index 0.
        /// </summary>
        private readonly ObservableCollection<OrdersRow> orders;

        /// <summary>
        /// Decides which new orders get a row: ActiveOrders accepts only active orders,
        /// ExecutedOrders only Filled ones, and any other mode accepts every order.
        /// </summary>
        private OrderTableMode orderTableMode;
        
        private ILevel1PushProvider level1Provider;
        
        private ICurrentUserService currentUserService;

        private IExecutionQueryService executionQueryService;

        private IExecutionCommandService executionCommandService;

        private ReplaceOrderFormService replaceOrderFormService;

        private IOrdersControlSettingsFrontend settings;

        private IResetExecutionService resetExecutionService;

        private ITradeStateProvider tradeStateProvider;

        private IExecutionServiceRouter executionServiceRouter;

        /// <summary>
        /// Wraps orders for the grid, and the text filter is applied to it. It is disposed with the
        /// view model.
        /// </summary>
        private readonly OrdersCollectionView ordersCollectionView;

        private IParametersProvider<ImmutableTradingParameters> traderParametersProvider;

        private INativeAccountIdProvider nativeAccountIdProvider;

        private ITickerInfoProvider tickerInfoProvider;

        protected OrderTableControlWpfViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher)
        {
            // The resolvers are created before the commands, because the cancel-all command's
            // delegate uses backgroundResolver.
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, uiContextChecker,
                backgroundContextChecker, out uiResolver, out backgroundResolver);

            cancelAllCommand =
                new SimpleDelegateCommand(
                    (s, p) => backgroundResolver.CancelAllOrders());

            cancelSelectedCommand =
                new SimpleDelegateCommand(
                    (s, p) => CancelSelected());

            forceCancelCommand = new SimpleDelegateCommand((s, p) => ForceCancelSelected());

            orders = new ObservableCollection<OrdersRow>();

            ordersCollectionView = new OrdersCollectionView(orders);
        }

        /// <summary>
        /// The class is abstract and its constructor protected, so instances come from the proxy
        /// creator, which pairs it with the UI and background interfaces.
        /// </summary>
        public static OrderTableControlWpfViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<OrderTableControlWpfViewModel, IOrderTableControlWpfViewModelUI, IOrderTableControlWpfViewModelBg>(uiDispatcher);
        }

        public void Init(OrderTableMode orderTableMode, ILevel1PushProvider level1Provider, ICurrentUserService currentUserService, IExecutionQueryService executionQueryService, IExecutionCommandService executionCommandService,
            ReplaceOrderFormService replaceOrderFormService,
            IResetExecutionService resetExecutionService, IExecutionServiceRouter executionServiceRouter, ITradeStateProvider tradeStateProvider,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider, INativeAccountIdProvider nativeAccountIdProvider, ITickerInfoProvider tickerInfoProvider)
        {
            this.orderTableMode = orderTableMode;
            this.level1Provider = level1Provider;
            this.currentUserService = currentUserService;
            this.executionQueryService = executionQueryService;
            this.executionCommandService = executionCommandService;
            this.replaceOrderFormService = replaceOrderFormService;
            this.resetExecutionService = resetExecutionService;
            this.executionServiceRouter = executionServiceRouter;
            this.tradeStateProvider = tradeStateProvider;
            this.traderParametersProvider = traderParametersProvider;
            this.nativeAccountIdProvider = nativeAccountIdProvider;
            this.tickerInfoProvider = tickerInfoProvider;

            // Handlers are attached through backgroundResolver, so events run in the background
            // context whatever thread raises them.
            executionQueryService.OrderUpdated += backgroundResolver.OnExecutionQueryServiceOrderUpdated;
            resetExecutionService.ExecutionReset += backgroundResolver.OnResetExecutionServiceExecutionReset;

            // Loading runs after subscribing, and UpdateOrder looks each order up by id, so an
            // order both loaded and reported by an event refreshes one row rather than adding two.
            backgroundResolver.LoadExistingOrders();

            // These properties read currentUserService, which is null until now, so before Init
            // they all report false; raising them makes bound controls read them again.
            RaisePropertyChanged(() => CanCancelAll);
            RaisePropertyChanged(() => CanDoForceCancel);
            RaisePropertyChanged(() => IsManager);
        }

        public ObservableCollection<OrdersRow> Orders
        {
            get { return orders; }
        }

        public IList<OrdersRow> SelectedOrders { get; set; }

        public virtual IOrdersControlSettingsFrontend Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// The settings' colours and font as the grid binds them, made anew for each settings object.
        /// </summary>
        public OrderTableControlSettings SettingsView { get; private set; }

        #region Commands
        private readonly ICommand cancelAllCommand;

        private readonly ICommand cancelSelectedCommand;

        private readonly ICommand forceCancelCommand;

        public ICommand CancelAllCommand
        {
            get { return cancelAllCommand; }
        }

        public ICommand ForceCancelCommand
        {
            get { return forceCancelCommand; }
        }

        public ICommand CancelSelectedCommand
        {
            get { return cancelSelectedCommand; }
        }
        #endregion


        #region Properties

        public bool CanCancelAll
        {
            get
            {
                // The lifted negation gives null when the service is absent, and ?? turns that
                // into false. After Init it is true exactly for users who are not managers.
                return !currentUserService?.IsManagerOrFailSync() ?? false;
            }
        }

        public bool IsManager
        {
            get
            {
                return currentUserService?.IsManagerOrFailSync() ?? false;
            }
        }

        public bool CanDoForceCancel
        {
            get
            {
                // It is false both when no current user is found and when the user's role is
                // anything but Manager.
                var currentUser = currentUserService?.FindCurrentUserSync();
                return (currentUser != null) && (currentUser.Role == UserRole.Manager);
            }
        }

        #endregion 

        void IOrderTableControlWpfViewModelBg.OnExecutionQueryServiceOrderUpdated(object sender, OrderUpdatedEventArgs e)
        {
            UpdateOrder(e.Order);
        }

        void IOrderTableControlWpfViewModelBg.OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e)
        {
            // The index does not advance after a removal, since RemoveOrderAt takes the row out of
            // orders and the next row moves into index i. With rows [A, B, C] and A matching, A
            // goes, B becomes index 0 and is checked next.
            for (var i = 0; i < orders.Count;)
            {
                var order = orders[i];
                // The account is lower-cased before the lookup, so it matches the lowered trader
                // ids whatever its case.
                if (order.Market == e.Market && e.LoweredTraderIds.Contains(order.Account.ToLowerInvariant()))
                {
                    uiResolver.RemoveOrderAt(i, order);
                }
                else
                {
                    ++i;
                }
            }
        }

        void IOrderTableControlWpfViewModelBg.ApplySettingsImpl(IOrdersControlSettingsFrontend newsettings)
        {
            settings = newsettings;
            // The old settings view is released, or its settings would keep announcing to it.
            SettingsView?.Unsubscribe();
            // The cast needs the concrete OrdersControlSettings; any other
            // IOrdersControlSettingsFrontend throws InvalidCastException here, after settings has
            // already been replaced.
            SettingsView = AutoNotifyPropertyChangedProxyCreator.Instance.Create<OrderTableControlSettings>((OrdersControlSettings)newsettings);
            RaisePropertyChanged(() => Settings);
            RaisePropertyChanged(() => SettingsView);
        }

        public virtual void ApplySettings(IOrdersControlSettingsFrontend newsettings)
        {
            backgroundResolver.ApplySettingsImpl(newsettings);
        }

        protected override void OnFilterRequired(FilterChangedEventArgs e)
        {
            // Filtering is sent to the UI-side SetFilter, which applies the expression to the
            // collection view.
            uiResolver.SetFilter(e.Filter);
        }

        public override void Dispose()
        {
            // Handlers are detached first, so no update arrives while the view and resolvers are
            // being torn down. Both services were set in Init.
            executionQueryService.OrderUpdated -= backgroundResolver.OnExecutionQueryServiceOrderUpdated;
            resetExecutionService.ExecutionReset -= backgroundResolver.OnResetExecutionServiceExecutionReset;

            ordersCollectionView.Dispose();
            SettingsView?.Unsubscribe();

            contextResolverHandle.Dispose();

            base.Dispose();
        }

        public void ShowReplaceOrderForm(OrdersRow order)
        {
            uiResolver.ShowReplaceOrderFormImpl(order);
        }

        /// <summary>
        /// Only New (resting) orders can be replaced, as the execution service replaces only those,
        /// and stop loss, take profit and trailing stop orders are excluded. Returns silently for a
        /// null row.
        /// </summary>
        void IOrderTableControlWpfViewModelUI.ShowReplaceOrderFormImpl(OrdersRow orderRow)
        {
            if (orderRow == null || orderRow.Status != OrderStatus.New || orderRow.OrderType == OrderType.StopLoss || 
                orderRow.OrderType == OrderType.TakeProfit || orderRow.OrderType == OrderType.TrailingStop)
                return;

            // The row only holds display values; the live order is taken from the trade state by
            // account and id, and a missing one is logged and skipped.
            var order = tradeStateProvider.FindOrder(orderRow.Account, orderRow.OrderId);
            if (order == null)
            {
                logger.Error("Could not find order {0}", orderRow.OrderId);
                return;
            }

            // A manager replaces the order through the execution service of the order's own
            // trader. Anyone else goes through the current trader's service.
            var executionService = currentUserService.IsManagerSync() ? executionServiceRouter.FindOrAddSubordinatedTraderExecutionService(order.TraderId) : executionServiceRouter.FindOrAddCurrentTraderExecutionService();
            replaceOrderFormService.ShowReplaceOrderForm(executionService, order);
        }

        void IOrderTableControlWpfViewModelUI.InsertOrder(OrdersRow row)
        {
            // The indexer overwrites an entry with the same id rather than throwing.
            ordersDictionary[row.OrderId] = row;
            
            orders.Insert(0, row);
        }

        void IOrderTableControlWpfViewModelUI.RemoveOrder(OrdersRow row)
        {
            ordersDictionary.Remove(row.OrderId);
            orders.Remove(row);
        }

        void IOrderTableControlWpfViewModelUI.RemoveOrderAt(int index, OrdersRow row)
        {
            ordersDictionary.Remove(row.OrderId);
            orders.RemoveAt(index);
        }

        void IOrderTableControlWpfViewModelBg.LoadExistingOrders()
        {
            // Each existing order goes through the same path as a live update, so the mode filter
            // applies to the initial load too.
            foreach (var existingOrder in executionQueryService.GetOrders())
            {
                UpdateOrder(existingOrder);
            }
        }

        private void UpdateOrder(IReadonlyOrder order)
        {
            OrdersRow row;
            // A missing id leaves row null, which marks the order as new to the table.
            ordersDictionary.TryGetValue(order.Id, out row);

            if (row == null)
            {
                // The mode filter applies only when a row is created. An existing row in
                // ExecutedOrders mode is kept and updated whatever the order's status becomes.
                if (orderTableMode == OrderTableMode.ActiveOrders && !order.IsActive)
                    return;

                if (orderTableMode == OrderTableMode.ExecutedOrders && order.Status != OrderStatus.Filled)
                    return;

                ImmutableTradingParameters tradingParameters = traderParametersProvider.FindParameters(order.TraderId, order.SegmentId);
                string nativeAccountId;
                // When no native account id is found, the row shows the translated text for
                // "Error" rather than failing.
                if (!nativeAccountIdProvider.TryGetNativeAccountId(order.TraderId, order.SegmentId, out nativeAccountId))
                    nativeAccountId = Strings.T("Error");
                // A missing parameter set for the trader and segment throws, so the order gets no
                // row and the exception reaches the caller of UpdateOrder.
                if(tradingParameters == null)
                    throw new Exception("Trading parameters can not be null!");
                
                row = OrdersRow.Create(order, tradingParameters.ExecutionServer, nativeAccountId, tickerInfoProvider);

                // The callback writes level 1 quotes onto this row, and UpdateFrom then copies the
                // order's current fields into it.
                level1Provider.FindLevel1Quote(order.Symbol, (ticker, quote1) => row.Set(quote1));
                row.UpdateFrom(order);

                uiResolver.InsertOrder(row);
            }
            else
            {
                // In ActiveOrders mode an order that stops being active, such as one that is
                // filled or cancelled, loses its row instead of being updated.
                if (orderTableMode == OrderTableMode.ActiveOrders && !order.IsActive)
                {
                    uiResolver.RemoveOrder(row);
                }
                else
                {
                    row.UpdateFrom(order);
                }
            }
        }

        public OrdersCollectionView OrdersView { get { return ordersCollectionView; } }

        public void CancelSelected()
        {
            var selectedOrders = SelectedOrders;
            // With no selection, or an empty one, no cancel request is sent.
            if (selectedOrders == null || selectedOrders.Count == 0)
                return;
            
            backgroundResolver.CancelOrders(selectedOrders);
        }

        void IOrderTableControlWpfViewModelBg.CancelAllOrders()
        {
            var login = currentUserService.FindLoginSync();
            // Without a login nothing is sent, because CancelAll is addressed by login.
            if (login == null) return;

            logger.Info("Canceling All orders {0}", login);
            executionCommandService.CancelAll(login);
        }

        void IOrderTableControlWpfViewModelBg.CancelOrders(IList<OrdersRow> selectedOrders)
        {
            logger.Info("Canceling Selected orders");
            foreach (var selectedOrder in selectedOrders)
            {
                logger.Info("Canceling Order {0} {1}", selectedOrder.Account, selectedOrder.OrderId);
                // Each selected order gets its own request, keyed by account and order id.
                executionCommandService.CancelOrderById(selectedOrder.Account, selectedOrder.OrderId);
            }
        }

        private void ForceCancelSelected()
        {
            var selectedOrders = SelectedOrders;
            if (SelectedOrders == null || selectedOrders.Count == 0)
                return;

            backgroundResolver.ForceCancelOrders(selectedOrders);
        }

        void IOrderTableControlWpfViewModelBg.ForceCancelOrders(IList<OrdersRow> selectedOrders)
        {
            logger.Info("Forcing cancellation for selected orders");
            foreach (var selectedOrder in selectedOrders)
            {
                logger.Info("Force cancel for order {0} {1}", selectedOrder.Account, selectedOrder.OrderId);
                // A force cancel also carries the symbol and segment, which a plain cancel does
                // not send.
                executionCommandService.ForceCancelOrder(selectedOrder.Account, selectedOrder.OrderId, selectedOrder.Symbol, selectedOrder.SegmentId);
            }
        }

        void IFilterableUI.SetFilter(string filter)
        {
            SetFilter(filter, ordersCollectionView);
        }

        /// <summary>
        /// Each row property is exposed to NCalc under its own property name, so a filter
        /// expression that names Symbol or Status reads that row's value. A property that is not
        /// listed here cannot be used in a filter.
        /// </summary>
        protected override void SetExpressionParameters(NCalc.Expression expression, OrdersRow row)
        {
            expression.Parameters[Common.Utils.Property.NameOf(() => row.Account)] = row.Account;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.Symbol)] = row.Symbol;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.Market)] = row.Market;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.SegmentId)] = row.SegmentId;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.OrderType)] = row.OrderType;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.Status)] = row.Status;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.OrderId)] = row.OrderId;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.UpdateTime)] = row.UpdateTime;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.OrderTime)] = row.OrderTime;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.NativeAccountId)] = row.NativeAccountId;
            expression.Parameters[Common.Utils.Property.NameOf(() => row.ExecutionServer)] = row.ExecutionServer;
        }
    }
}
