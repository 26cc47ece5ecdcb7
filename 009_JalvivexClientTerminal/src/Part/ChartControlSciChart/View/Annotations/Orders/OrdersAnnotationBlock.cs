/*
 * Shows the current trader's active orders for the chart's ticker and segment as annotations keyed
 * by order id, and turns dragging an annotation into a cancel of the old order plus a new order
 * request. The block is subscribed only while order annotations are visible and the panel has a
 * main series; series and chart-setting changes drive Update and TickerOrSegmentUpdate. Annotation
 * changes from settings and order events go through _uiResolver, the UI-side interface set up by
 * ContextResolutionUtil. A drop sends the replacement at once, unless a hard-to-borrow short sell
 * is being canceled; then sending waits until that order turns inactive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using NLog;


namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders {
	public class OrdersAnnotationBlock : ZIndexMaintainingAnnotationBlock, IDisposable, IOrdersAnnotationBlockBg, IOrdersAnnotationBlockUi {
		private readonly PanelLayerContext _context;
		private readonly IDispatcherProvider _uiDispatcher;

		private readonly IExecutionServiceRouter _executionServiceRouter;
		private readonly ICurrentUserService _currentUserService;
		private readonly ITradeStateProvider _tradeStateProvider;
		private readonly IEasyToBorrowService _easyToBorrowService;
		private readonly SendOrderMetricsSender _metricsSender;

		/// <summary>
		/// Maps order id to its view model. During a drag the original id points to a fresh
		/// annotation being canceled, while the dragged view model is stored under the new
		/// request's OrderId.
		/// </summary>
		private readonly Dictionary<string, OrderAnnotationViewModel> _ordersAnnotationDictionary;
		private readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private readonly IOrdersAnnotationBlockUi _uiResolver;
		private readonly IOrdersAnnotationBlockBg _backgroundResolver;
		private readonly IDisposable _contextResolverHandle;
		/// <summary>
		/// Guards Subscribe and Unsubscribe, so repeated Update calls neither attach OrderUpdated
		/// twice nor clear twice.
		/// </summary>
		private bool _isSubscribed;

		/// <summary>
		/// Replacement request built when a drag starts, priced at the drop, and set back to null
		/// by SendDraggedRequest.
		/// </summary>
		private OrderRequest _draggedRequest;

		private IExecutionService _currentTraderExecutionService;
		/// <summary>
		/// A null result is not cached, so each access asks the router again until it returns a
		/// service.
		/// </summary>
		private IExecutionService CurrentTraderExecutionService => _currentTraderExecutionService ?? (_currentTraderExecutionService = _executionServiceRouter.FindOrAddCurrentTraderExecutionService());
		/// <summary>
		/// Id of the hard-to-borrow short-sell order whose cancel must finish before the dragged
		/// request is sent; null or empty means send at once.
		/// </summary>
		private string _htbSellShortOrderId;
		/// <summary>
		/// True from drag start until the drop, so an inactive event for the held-back order during
		/// the drag leaves the sending to the drop.
		/// </summary>
		private bool _isDraggingInProgress;
		private double _lotSize;

		public OrdersAnnotationBlock(
					IDispatcherProvider uiDispatcher,
					PanelLayerContext context,
					IExecutionServiceRouter executionServiceRouter,
					ICurrentUserService currentUserService,
					ITradeStateProvider tradeStateProvider,
					IEasyToBorrowService easyToBorrowService,
					SendOrderMetricsSender metricsSender,
					int zIndex) : base(zIndex) {
			// Must run first: it assigns _uiResolver through the out parameter, and the Update
			// call below reaches it through Subscribe and TickerOrSegmentUpdate.
			_contextResolverHandle = ContextResolutionUtil.SetupContextResolution<OrdersAnnotationBlock, IOrdersAnnotationBlockUi, IOrdersAnnotationBlockBg>(uiDispatcher, this, out _uiResolver, out _backgroundResolver);

			_uiDispatcher = uiDispatcher;
			_context = context;
			_executionServiceRouter = executionServiceRouter;
			_currentUserService = currentUserService;
			_tradeStateProvider = tradeStateProvider;
			_easyToBorrowService = easyToBorrowService;
			_metricsSender = metricsSender;

			_ordersAnnotationDictionary = new Dictionary<string, OrderAnnotationViewModel>();

			// Set before Update because each view model created by AddAnnotation takes LotSize at
			// creation.
			_lotSize = 1;
			Update();

			// Attached after the first Update; Dispose detaches both handlers.
			_context.PanelSettings.Series.CollectionChanged += OnSeriesCollectionChanged;
			_context.ChartSettings.PropertyChanged += OnChartSettingsPropertyChanged;
		}

		public static OrdersAnnotationBlock Create(
					IDispatcherProvider uiDispatcher,
					PanelLayerContext context,
					int zIndex) {
			// Only zIndex and context are supplied, keyed by constructor parameter name; the other
			// constructor arguments are not in this dictionary.
			var dep = new Dictionary<string, object> { { "zIndex", zIndex }, { "context", context } };
			return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<OrdersAnnotationBlock, IOrdersAnnotationBlockUi, IOrdersAnnotationBlockBg>(uiDispatcher, dep);
		}
		public void Dispose() {
			// Unsubscribe clears the annotations and detaches OrderUpdated before the settings
			// handlers are removed.
			Unsubscribe();

			_context.PanelSettings.Series.CollectionChanged -= OnSeriesCollectionChanged;
			_context.ChartSettings.PropertyChanged -= OnChartSettingsPropertyChanged;
		}

		public double LotSize {
			get { return _lotSize; }
			set {
				// Existing view models are updated here; ones created later take the new value in
				// AddAnnotation.
				_lotSize = value;
				foreach (var orderAnnotationViewModel in _ordersAnnotationDictionary.Values) {
					_uiResolver.UpdateAnnotationLotSize(orderAnnotationViewModel);
				}
			}
		}

		void IOrdersAnnotationBlockUi.ClearAnnotations() {
			foreach(var annotation in _ordersAnnotationDictionary.Values) {
				// Handlers are detached before the clear, so dropped view models no longer call
				// back into this block.
				annotation.PropertyChanged -= OnViewModelPropertyChanged;
			}
			_ordersAnnotationDictionary.Clear();
			ItemCollection.Clear();
		}
		void IOrdersAnnotationBlockUi.AddAnnotation(IReadonlyOrder order) {
			var viewModel = new OrderAnnotationViewModel(order, LotSize);
			viewModel.PropertyChanged += OnViewModelPropertyChanged;
			// Dictionary.Add throws on a duplicate id, which is why IsDraggingChanged removes the
			// old key before re-adding.
			_ordersAnnotationDictionary.Add(order.Id, viewModel);
			ItemCollection.Add(viewModel);
		}
		void IOrdersAnnotationBlockUi.RemoveAnnotation(OrderAnnotationViewModel viewModel) {
			viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			ItemCollection.Remove(viewModel);
			_ordersAnnotationDictionary.Remove(viewModel.Model.Order.Id);
		}
		void IOrdersAnnotationBlockUi.UpdateAnnotation(OrderAnnotationViewModel viewModel, IReadonlyOrder order) {
			viewModel.Update(order, LotSize);
		}
		void IOrdersAnnotationBlockUi.UpdateAnnotationLotSize(OrderAnnotationViewModel viewModel) {
			viewModel.UpdateLotSize(LotSize);
		}

		private void Subscribe() {
			if (_isSubscribed) {
				return;
			}
			_isSubscribed = true;

			// The current orders are loaded before OrderUpdated is attached; later changes then
			// arrive as events.
			TickerOrSegmentUpdate();

			// With no execution service only the initial load is shown and no order events arrive.
			if (CurrentTraderExecutionService != null) {
				CurrentTraderExecutionService.OrderUpdated += OnExecutionServiceOrderUpdated;
			}
		}
		private void Unsubscribe() {
			if (!_isSubscribed) {
				return;
			}
			_isSubscribed = false;

			_uiResolver.ClearAnnotations();

			if (CurrentTraderExecutionService != null) {
				CurrentTraderExecutionService.OrderUpdated -= OnExecutionServiceOrderUpdated;
			}
		}

		private void TickerOrSegmentUpdate() {
			var settings = _context.ChartSettings;
			string ticker = settings.Ticker;
			Guid segmentId = settings.SegmentId;
			// An empty segment or ticker returns before the clear, so the annotations already
			// shown stay.
			if (Guid.Empty == segmentId || string.IsNullOrEmpty(ticker)) {
				return;
			}

			_uiResolver.ClearAnnotations();
			var market = SymbolUtils.GetMarket(ticker);
			// For an unknown market the chart has already been cleared, so no orders are shown.
			if (market == MajorMarkets.Unknown) {
				_logger.Info("Entered ticker {0} for unknown market. Orders could not be shown on chart", ticker);
				return;
			}
			var orders = _tradeStateProvider.GetActiveOrders(_currentUserService.GetLoginOrFailSync(), ticker, segmentId);
			foreach (var order in orders) {
				_uiResolver.AddAnnotation(order);
			}
		}
		/// <summary>
		/// Subscribe is guarded, so an already subscribed block is not reloaded here; ticker and
		/// segment changes reload through OnChartSettingsPropertyChanged.
		/// </summary>
		private void Update() {
			if (_context.ChartSettings.IsOrderAnnotationVisible) {
				if (_context.PanelSettings.Series.Any(x => x.IsMain)) {
					Subscribe();
					return;
				}
			}
			Unsubscribe();
		}

		private OrderRequest CreateOrderRequest(IReadonlyOrder order) {
			// Ticker and segment come from the chart settings, not from the order; Price is filled
			// in at the drop.
			OrderRequest request = CurrentTraderExecutionService.CreateOrderRequest(_context.ChartSettings.Ticker, _context.ChartSettings.SegmentId);
			request.Qty = order.Qty;
			request.DisplayQty = order.DisplayQty;
			request.Destination = order.Destination;
			request.OrderType = order.OrderType;
			request.Side = order.Side;
			request.TriggerPrice = order.TriggerPrice;

			return request;
		}

		#region events

		private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			Update();
		}
		private void OnChartSettingsPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// When the annotations are hidden or no main series exists, a ticker or segment change
			// does nothing, because the name is not IsOrderAnnotationVisible either.
			if ((e.PropertyName == "Ticker") || (e.PropertyName == "SegmentId")) {
				if (_context.ChartSettings.IsOrderAnnotationVisible) {
					if (_context.PanelSettings.Series.Any(x => x.IsMain)) {
						TickerOrSegmentUpdate();
						return;
					}
				}
			}
			if (e.PropertyName == "IsOrderAnnotationVisible") {
				Update();
			}
		}
		private void OnExecutionServiceOrderUpdated(object sender, Jalvivex.ClientApi.Exec.Events.OrderUpdatedEventArgs e) {
			var order = e.Order;

			// Only the symbol is compared; the segment is not checked.
			if (order.Symbol != _context.ChartSettings.Ticker) {
				return;
			}

			OrderAnnotationViewModel viewModel;
			if (_ordersAnnotationDictionary.TryGetValue(order.Id, out viewModel)) {
				if (order.IsActive) {
					_uiResolver.UpdateAnnotation(viewModel, order);
				} else {
					// The held-back cancel has completed, so the waiting replacement goes out now,
					// unless a drag is still running and the drop will send it.
					if (order.Id == _htbSellShortOrderId) {
						if (!_isDraggingInProgress) {
							SendDraggedRequest();
						}
						// Cleared only when the held-back order itself turns inactive.
						_htbSellShortOrderId = null;
					}
					_uiResolver.RemoveAnnotation(viewModel);
				}
			} else {
				// An unknown order id is added only in ReplaceRequestSent status; other statuses
				// for unknown ids are ignored.
				if (order.Status == OrderStatus.ReplaceRequestSent) {
					_uiResolver.AddAnnotation(order);
				}
			}
		}
		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
			OrderAnnotationViewModel viewModel = sender as OrderAnnotationViewModel;
			if (viewModel == null) {
				_logger.Error("ViewModel can not be null");
				return;
			}
			if (e.PropertyName == "IsDragging") {
				IsDraggingChanged(viewModel);
			} else if (e.PropertyName == "IsCanceling") {
				IsCancelingChanged(viewModel);
			}
		}

		private bool IsHtbSellShort(IReadonlyOrder order) {
			var state = _easyToBorrowService.FindBorrowState(order.Symbol, order.TraderId, order.SegmentId);
			if (state == null) {
				_logger.Error("Ticker {0} has no borrow state", order.Symbol);
				return false;
			}
			// Only a short sell counts, together with an HTB borrow state. A missing state
			// yields false, so the replacement is sent without waiting.
			return (order.Side == Side.SellShort) && (state == BorrowState.HTB);
		}
		private void IsDraggingChanged(OrderAnnotationViewModel draggingViewModel) {
			// Without an execution service the drag is logged and ignored, and no request is
			// built.
			if (CurrentTraderExecutionService == null) {
				_logger.Error("Can't drag order by non-trader user {0}", _currentUserService.FindLoginSync() ?? "<null>");
				return;
			}

			if (draggingViewModel.IsDragging) {
				_isDraggingInProgress = true;
				// The old key is removed so that AddAnnotation can add a fresh annotation for the
				// same order without a duplicate-key exception.
				_ordersAnnotationDictionary.Remove(draggingViewModel.Model.Order.Id);
				_uiResolver.AddAnnotation(draggingViewModel.Model.Order);
				// Setting IsCanceling on the fresh annotation, once its change is raised, reaches
				// IsCancelingChanged through OnViewModelPropertyChanged and cancels the original
				// order.
				_ordersAnnotationDictionary[draggingViewModel.Model.Order.Id].IsCanceling = true;
				_draggedRequest = CreateOrderRequest(draggingViewModel.Model.Order);
				// The dragged view model now sits under the new request's id, so order events for
				// that id update it.
				_ordersAnnotationDictionary.Add(_draggedRequest.OrderId, draggingViewModel);
			} else if (_draggedRequest != null) {
				// The dropped position becomes both Price and TriggerPrice.
				_draggedRequest.TriggerPrice = _draggedRequest.Price = draggingViewModel.GetPrice();
				draggingViewModel.Update(null, LotSize);
				// While an HTB cancel is pending, the request stays stored until
				// OnExecutionServiceOrderUpdated sees that order turn inactive.
				if (string.IsNullOrEmpty(_htbSellShortOrderId)) {
					SendDraggedRequest();
				}
				_isDraggingInProgress = false;
			}
		}
		private void SendDraggedRequest() {
			var metricsValue = false;
			// Any send failure is logged. The metric then reports false and the request is
			// still dropped.
			try {
				CurrentTraderExecutionService.SendOrder(_draggedRequest);
				metricsValue = true;
			} catch (Exception e) {
				_logger.Error(e, "Can't send dragged order {0} for ticker {1}", _draggedRequest.OrderId, _draggedRequest.Symbol);
			} finally {
				// Runs on success and on failure, tagged as a chart-dragged order.
				_metricsSender.SendMetric(SendOrderMetricsSender.OrderProducingWay.ChartDragged, metricsValue);
			}

			_draggedRequest = null;
		}
		private void IsCancelingChanged(OrderAnnotationViewModel viewModel) {
			// Recorded before the cancel is sent, so the inactive event for this order can find
			// the id; other orders reset it to null.
			_htbSellShortOrderId = IsHtbSellShort(viewModel.Model.Order) ? viewModel.Model.Order.Id : null;
			CancelOrder(viewModel.Model.Order);
		}
		private void CancelOrder(IReadonlyOrder order) {
			// Without an execution service the cancel is only logged and the order stays active.
			if (CurrentTraderExecutionService == null) {
				_logger.Error("Can't send cancel order by non-trader user {0}", _currentUserService.FindLoginSync() ?? "<null>");
				return;
			}
			CurrentTraderExecutionService.CancelOrder(order);
		}

		#endregion

	}

}
