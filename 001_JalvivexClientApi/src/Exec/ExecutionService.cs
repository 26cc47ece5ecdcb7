/*
 * Validates and sends one trader's order, replace and cancel requests, runs position covering, and
 * applies inbound order, status, risk, position, execution and snapshot messages to client trader
 * state. New orders pass SendOrder's routing checks and then SendOrderInternal's state, type,
 * risk, destination and quantity checks. They are then stored in the trader state from the
 * registry, raised as OrderUpdated and handed to the orders sender. Covering blocks tickers in the
 * covering registry, cancels their active orders, pauses, then sends opposite orders whose tickers
 * stay blocked until an inactive update for them arrives. Each inbound message is deferred through
 * the execute-when-ready service, keyed by its segment, market and trader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Service.Orders;
using Jalvivex.ClientApi.ActivityLogger;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Time;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Environment;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Cover;
using Jalvivex.Risks.TraderState;
using NLog;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.ClientApi.Service.Cover;
using Jalvivex.Risks.MarketState;
using Jalvivex.Risks.RiskManagement;

namespace Jalvivex.ClientApi.Exec
{
    /// <summary>
    /// Serves both as the outgoing execution API and as the bus handler for six message types. All
    /// order, position and risk state lives in the trader states from _registry and the blocks in
    /// _coveringRegistry; this class keeps only its collaborators, TraderId and its events.
    /// </summary>
    public class ExecutionService : IExecutionService,
        IMessageHandler<Order>,
        IMessageHandler<OrderStatusUpdate>,
        IMessageHandler<RiskStatusChanged>,
        IMessageHandler<Position>,
        IMessageHandler<Execution>,
        IMessageHandler<TradingSnapshot>
    {
        private readonly static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IActivityLogWriter _activityLog;
        private readonly ITimeService _timeService;
        /// <summary>
        /// Supplies state per segment, market and trader. Every path here calls FindOrCreate and
        /// treats a null result as no access or not-yet-set-up state.
        /// </summary>
        private readonly IGenericTraderStateRegistry<IClientTraderState> _registry;
        private readonly IRiskManagement _riskManagement;
        private readonly IExecuteWhenReadyService _executeWhenReadyService;
        private readonly IExecutionServerAvailabilityProvider _executionServerAvailabilityProvider;
        private readonly IExecutionServerNameProvider _executionServerNameProvider;
        private readonly ITradeStateProvider _tradeStateProvider;
        /// <summary>
        /// Shared by the covering flow: SendOrder refuses symbols it reports as blocked, DoCover
        /// blocks and unblocks tickers, and HandleOrderChange releases a block when a registered
        /// covering order turns inactive.
        /// </summary>
        private readonly ICoveringRegistry _coveringRegistry;
        private readonly OrderIdsGenerator _orderIdsGenerator;
        private readonly IOrdersSender _ordersSender;
        /// <summary>
        /// When true, SendOrderInternal skips its destination check, so a null destination or one
        /// named like the Unknown market is sent as is.
        /// </summary>
        private readonly bool _allowEmptyDestination;
        /// <summary>
        /// Builds cancel messages and covering orders from trade state. It is created in the
        /// constructor rather than injected.
        /// </summary>
        private readonly ClientCoverMessagesBuilder _coverMessagesBuilder;
       
        public ExecutionService(IActivityLogWriter activityLog, ITimeService timeService,
            ICoveringRegistry coveringRegistry,
            IGenericTraderStateRegistry<IClientTraderState> registry,
            IRiskManagement riskManagement,
            IExecuteWhenReadyService executeWhenReadyService,
            IDefaultDestinationProvider defaultDestinationProvider,
            ICommonCoverMessagesBuilder commonCoverMessagesBuilder,
            IExecutionServerAvailabilityProvider executionServerAvailabilityProvider,
            IExecutionServerNameProvider executionServerNameProvider,
            ITradeStateProvider tradeStateProvider,
            OrderIdsGenerator orderIdsGenerator,
            IOrdersSender ordersSender,
            IMarketStateRegistry marketStateRegistry,
            string traderId,
            bool allowEmptyDestination)
        {
            _activityLog = activityLog;
            _timeService = timeService;
            _coveringRegistry = coveringRegistry;
            _registry = registry;
            _riskManagement = riskManagement;
            _executeWhenReadyService = executeWhenReadyService;
            _executionServerAvailabilityProvider = executionServerAvailabilityProvider;
            _executionServerNameProvider = executionServerNameProvider;
            _tradeStateProvider = tradeStateProvider;
            _orderIdsGenerator = orderIdsGenerator;
            _ordersSender = ordersSender;
            TraderId = traderId;
            _allowEmptyDestination = allowEmptyDestination;

            // marketStateRegistry, defaultDestinationProvider and commonCoverMessagesBuilder are
            // used only to build these two builders, so they are not kept as fields.
            var internalCoverMessageBuilder = new ClientCoverMessageInternalBuilder(_orderIdsGenerator, _timeService, marketStateRegistry);
            _coverMessagesBuilder = new ClientCoverMessagesBuilder(traderId,
                commonCoverMessagesBuilder, tradeStateProvider, defaultDestinationProvider, internalCoverMessageBuilder);
        }

        public string TraderId { get; }

        private string GetNewOrderId(MajorMarkets market)
        {
            // Ids combine this trader's id, the market and the time service. They are used both
            // for new order requests and for replacement orders.
            return _orderIdsGenerator.CreateNewId(TraderId, market, _timeService);
        }

        public void SendOrder(OrderRequest orderRequest)
        {
            #region safety checks

            // Each failed check below throws OrderFailedException carrying the segment, market and
            // trader it concerns and a reject reason, so callers get a reason instead of a silent
            // drop.
            if (orderRequest == null)
            {
                throw new ArgumentNullException(nameof(orderRequest));
            }

            var segmentMarketAndLogin = new SegmentMarketAndLogin(orderRequest.SegmentId, orderRequest.Market, TraderId);
            // A segment equal to the Unknown trading market's Guid, or an Unknown market, fails
            // with MarketClosed. This failure also goes to the activity log, while the server
            // checks below only reach the logger.
            if (segmentMarketAndLogin.SegmentId == TradingMarkets.Unknown.ToGuid() || segmentMarketAndLogin.Market == MajorMarkets.Unknown)
            {
                _activityLog.AddLogRecord("OrderSend error: Unable to send orders to unknown market",
                    LogMessageType.Error);
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.MarketClosed);
            }

            // A manual order on a ticker that DoCover has blocked is refused here. Covering orders
            // never meet this check because SendCoveringOrder calls SendOrderInternal directly.
            if (_coveringRegistry.IsBlocked(orderRequest.Symbol, orderRequest.SegmentId))
            {
                logger.Info("OrderSend error: {0} symbol is under covering. Try once again in a moment", orderRequest.Symbol);
                _activityLog.AddLogRecord(@"OrderSend error: " + orderRequest.Symbol + " symbol is under covering. Try once again in a moment",
                    LogMessageType.Error);
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.SymbolIsUnderCovering);
            }

            string executionServerName;
            // The server name is looked up by trader and segment only, and its availability is
            // then tested by that name. A missing mapping and a missing connection give different
            // reject reasons.
            if (!_executionServerNameProvider.TryGetServerName(TraderId, orderRequest.SegmentId, out executionServerName))
            {
                logger.Info("Order request rejected: exe server for [{0}] not defined", segmentMarketAndLogin);
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.ExeServerMappingFailed);
            }
            if (!_executionServerAvailabilityProvider.IsAvailable(executionServerName))
            {
                logger.Info("Order request rejected: no connection to exe server");
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.NoConnectionToExecutionServer);
            }

            #endregion

            // Conversion happens only after every routing check has passed. The remaining checks
            // in SendOrderInternal apply to both client and covering orders.
            var order = ConvertToOrder(orderRequest);
            SendOrderInternal(order);
        }

        private Order ConvertToOrder(OrderRequest orderRequest)
        {
            // Place and update times share one reading of the market clock, and the status starts
            // as PendingNew. Each dependency pair becomes an OrderDependency, with the key as the
            // dependent order id and the value as its type.
            var now = _timeService.GetTime(orderRequest.Market);
            var order = new Order
            {
                Id = orderRequest.OrderId,
                Symbol = orderRequest.Symbol,
                Destination = orderRequest.Destination,
                Qty = orderRequest.Qty,
                DisplayQty = orderRequest.DisplayQty,
                Side = orderRequest.Side,
                OrderType = orderRequest.OrderType,
                PlaceTime = now,
                UpdateTime = now,
                TraderId = TraderId,
                Status = OrderStatus.PendingNew,
                SegmentId = orderRequest.SegmentId,
                OrderDependencies = orderRequest.OrderDependencies
                    .Select(d => new OrderDependency { DependentOrderId = d.Key, OrderDependencyType = d.Value})
                    .ToArray()
            };

            // Prices are copied by order type: Limit, PrimaryOrStop and MarketOrLimit take Price,
            // StopLimit takes Price and TriggerPrice, and Stop takes TriggerPrice only. Any type
            // not listed copies neither value from the request.
            switch (order.OrderType)
            {
                case OrderType.Limit:
                case OrderType.PrimaryOrStop:
                case OrderType.MarketOrLimit:
                    order.Price = orderRequest.Price;
                    break;
                case OrderType.StopLimit:
                    order.Price = orderRequest.Price;
                    order.TriggerPrice = orderRequest.TriggerPrice;
                    break;
                case OrderType.Stop:
                    order.TriggerPrice = orderRequest.TriggerPrice;
                    break;
            }

            return order;
        }

        private void SendOrderInternal(Order order)
        {
            #region safety checks

            // State is found or created for the order's segment, market and trader. A null state
            // means the trader has no access to that market.
            var segmentMarketAndLogin = order.CreateSegmentMarketAndLogin();
            var state = _registry.FindOrCreate(segmentMarketAndLogin);
            if (state == null)
            {
                logger.Info("OrderSend error: user {0} has no access to the {1} market",
                    order.TraderId, order.Market);
                _activityLog.AddLogRecord("OrderSend error: User has no access to the market",
                    LogMessageType.Error);
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.PermissionDeniedForMarket);
            }

            // NYSE accepts only limit orders here. Unknown is rejected for every destination.
            if ((order.Destination == "NYSE" && order.OrderType != OrderType.Limit)
                || order.OrderType == OrderType.Unknown)
            {
                logger.Info("OrderSend error: Invalid OrderType {0} for the '{1}' Destination", order.OrderType,
                    order.Destination);
                _activityLog.AddLogRecord("OrderSend error: Invalid OrderType",
                    LogMessageType.Error);
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.InvalidOrderType);
            }

            // A null validation result means the order passed the risk checks. Otherwise the
            // reason and message are written onto the order before throwing. InternalError is
            // logged at Error level and every other reason at Info.
            var riskValidationResult = _riskManagement.Validate(order);
            if (riskValidationResult != null)
            {
                order.RejectReason = riskValidationResult.Reason;
                order.RejectMessage = riskValidationResult.Message;
                var errorMessage = $"{riskValidationResult.Reason} {riskValidationResult.Message}";
                if (order.RejectReason == RejectReasons.InternalError)
                {
                    logger.Error("OrderSend error: validation error - {0}", errorMessage);
                }
                else
                {
                    logger.Info("OrderSend error: validation error - {0}", errorMessage);
                }
                _activityLog.AddLogRecord("[ExecutionService] OrderSend error: " + errorMessage, LogMessageType.Error);
                throw new OrderFailedException(segmentMarketAndLogin, riskValidationResult.Reason);
            }

            // A null destination, or one equal to the Unknown market name in any case, is
            // refused unless empty destinations are allowed.
            if (!_allowEmptyDestination && (order.Destination == null || order.Destination.ToUpper() == MajorMarkets.Unknown.ToString().ToUpper()))
            {
                logger.Info("OrderSend error: Destination is unknown");
                _activityLog.AddLogRecord("OrderSend error: Invalid Destination",
                    LogMessageType.Error);
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.SubscriberDoesNotSupportMarket);
            }
            // Only negative quantities are refused. A quantity of zero passes this check.
            if (order.Qty < 0)
            {
                logger.Info("OrderSend error: Quantity={0}", order.Qty);
                _activityLog.AddLogRecord("OrderSend error: Invalid Quantity",
                    LogMessageType.Error);
                throw new OrderFailedException(segmentMarketAndLogin, RejectReasons.InvalidQuantity);
            }
            #endregion

            // The order is stored in trader state and raised as OrderUpdated before it is sent, so
            // state and listeners already hold it in the status it was sent with. A later
            // rejection from the server arrives through HandleOrderChange.
            state.AddOrUpdateOrderAndNotify(order);
            // No harm notifying listeners before the server confirms receipt - likely
            // the client wants to see the order in their blotter immediately.
            EventUtil.Raise(OrderUpdated, this, new OrderUpdatedEventArgs(order));

            _ordersSender.Send(order);
        }

        public OrderRequest CreateOrderRequest(string symbol, Guid segmentId)
        {
            // Like ReplaceOrder, this derives the market from the symbol before asking for a new
            // id, so the id and the request carry the same market.
            var market = SymbolUtils.GetMarket(symbol);
            var newOrderId = GetNewOrderId(market);
            return new OrderRequest(newOrderId, symbol, market, segmentId);
        }

        /// <summary>
        /// Replace order with the new order.
        /// </summary>
        public void ReplaceOrder(string oldOrderId, double newPrice, double newStopPrice)
        {
            // The old order is looked up in trade state by this trader and id. A missing order, or
            // one whose status is not New, is logged and ignored without throwing.
            var oldOrder = _tradeStateProvider.FindOrder(TraderId, oldOrderId);
            if (oldOrder == null)
            {
                logger.Error("Can't replace null order.");
                return;
            }

            if (oldOrder.Status != OrderStatus.New)
            {
                logger.Warn("Can't replace order with status {0}", oldOrder.Status);
                return;
            }

            var market = SymbolUtils.GetMarket(oldOrder.Symbol);
            // The replacement is a clone under a fresh id with new place and update times, and
            // both Price and TriggerPrice are overwritten whatever the order type. Unlike
            // SendOrder, no checks run here and nothing is stored in trader state or raised as
            // OrderUpdated. Only the ReplaceOrder message carrying the old id is sent.
            Order newOrder = oldOrder.CloneToNewOrder(GetNewOrderId(market));
            var now = _timeService.GetTime(market);
            newOrder.PlaceTime = now;
            newOrder.Price = newPrice;
            newOrder.TriggerPrice = newStopPrice;
            newOrder.TraderId = oldOrder.TraderId;
            newOrder.UpdateTime = now;

            var replaceOrder = new ReplaceOrder
            {
                OldId = oldOrder.Id,
                NewOrder = newOrder
            };

            _ordersSender.Send(replaceOrder);
        }

        public void CancelOrderById(string id)
        {
            // The builder resolves the id to a cancel message. An id it cannot resolve is written
            // to the activity log as an error, and nothing is sent.
            var order = _coverMessagesBuilder.FindCancelOrder(id);

            if (order == null)
            {
                _activityLog.AddLogRecord($"Attempt to cancel unknown order {id} ignored", 
                    LogMessageType.Error);
                return;
            }

            _ordersSender.Send(order);
        }

        public void CancelOrder(IReadonlyOrder order)
        {
            // A null cancel message from the builder is ignored silently, with no log entry,
            // unlike CancelOrderById.
            var cancelOrder = _coverMessagesBuilder.CreateCancelOrder(order);
            if (cancelOrder == null)
            {
                return;
            }
            _ordersSender.Send(cancelOrder);
        }

        public void CancelActiveOrders()
        {
            // Sends, in one call, the cancel messages for every active order the builder finds.
            var cancelOrders = _coverMessagesBuilder.GetCancelOrdersForActiveOrders();
            _ordersSender.Send(cancelOrders);
        }

        public bool CancelActiveOrders(string ticker, Guid segmentId)
        {
            // Returns the sender's result. DoCover ORs this result across its tickers to decide
            // whether to pause before covering.
            var cancelOrders = _coverMessagesBuilder.GetCancelOrdersForActiveOrders(new TickerInSegment(ticker, segmentId));
            return _ordersSender.Send(cancelOrders);
        }

        public void CancelActiveOrders(string ticker, Guid segmentId, params Side[] orderSides)
        {
            // The side list is passed to the builder as given, so only active orders on the ticker
            // matching those sides are cancelled.
            var cancelOrders = _coverMessagesBuilder.GetCancelOrdersBySide(new TickerInSegment(ticker, segmentId), orderSides);
            _ordersSender.Send(cancelOrders);
        }

        public void CancelBestActiveOrders(string ticker, Guid segmentId, params Side[] orderSides)
        {
            // Works like the side-filtered cancel, except that the builder picks the best orders
            // for those sides.
            var cancelOrders = _coverMessagesBuilder.GetBestCancelOrders(new TickerInSegment(ticker, segmentId), orderSides);
            _ordersSender.Send(cancelOrders);
        }

        public void CancelFirst(string ticker, Guid segmentId)
        {
            // Only the first-placed active order on the ticker is cancelled. With none, a note
            // goes to the activity log and nothing is sent.
            var cancelOrder = _coverMessagesBuilder.FindCancelOrderForFirstPlacedActiveOrder(new TickerInSegment(ticker, segmentId));

            if (cancelOrder == null)
            {
                _activityLog.AddLogRecord("[ExecutionService] There are no active orders to cancel the first!", LogMessageType.OrderSend);
                return;
            }

            _ordersSender.Send(cancelOrder);
        }

        public void CancelLast(string ticker, Guid segmentId)
        {
            // Mirrors CancelFirst for the most recently placed active order.
            var cancelOrder = _coverMessagesBuilder.FindCancelOrderForLastPlacedActiveOrder(new TickerInSegment(ticker, segmentId));

            if (cancelOrder == null)
            {
                _activityLog.AddLogRecord("[ExecutionService] There are no active orders to cancel the last!", LogMessageType.OrderSend);
                return;
            }

            _ordersSender.Send(cancelOrder);
        }

        public Dictionary<TickerInSegment, RejectReasons> CoverAll() {
            // Shorts are covered before longs, and the long failures are added into the short
            // result. The returned dictionary therefore holds failures from both passes.
            var shortResult = CoverAll(PositionSide.Short);
            var longResult = CoverAll(PositionSide.Long);
            foreach (var tickerRejectReasonsPair in longResult) {
                shortResult.Add(tickerRejectReasonsPair.Key, tickerRejectReasonsPair.Value);
            }
            return shortResult;
        }

        /// <returns>Null if covered successfully, otherwise rejection reason</returns>
        public RejectReasons? CoverPositionForTicker(string ticker, Guid segmentId) {
            // DoCover with a single ticker returns at most one entry. An empty result, meaning no
            // covering order was sent for the ticker, returns null, and so does a covering order
            // that was sent. Only a failed send returns a reason.
            var coveringResult = DoCover(new TickerInSegment(ticker, segmentId));
            if (!coveringResult.Any())
            {
                logger.Debug("[ExecutionService] Could not cover ticker {0}!", ticker);
                _activityLog.AddLogRecord("[ExecutionService] Could not cover ticker " + ticker + "!",
                    LogMessageType.OrderSend);
                return null;
            }
            return coveringResult.Select(nc => nc.Value).SingleOrDefault();
        }

        /// <summary>
        /// Attempts to cover (flatten) all residual positions, if any.
        /// </summary>
        /// <returns>Dictionary of tickers for which the covering attempt has failed,
        /// with the corresponding rejection reason.</returns>
        public Dictionary<TickerInSegment, RejectReasons> CoverAll(PositionSide side)
        {
            // Every position of the given side becomes a ticker in its segment. All of them go
            // through one DoCover call, so they share a single cancel pause.
            var tickerList = _tradeStateProvider.GetAllPositions(TraderId, side)
                .Select(pos => new TickerInSegment(pos.Symbol, pos.SegmentId))
                .ToArray();
            var coveringResult = DoCover(tickerList);

            // Only return the tickers for which covering attempt has failed
            return coveringResult.Where(t => t.Value.HasValue).ToDictionary(t => t.Key, t => t.Value.Value);
        }

        /// <returns>RejectReasons if an order has failed to be covered; if not, then null has to be returned.</returns>
        private Dictionary<TickerInSegment, RejectReasons?> DoCover(params TickerInSegment[] tickersNeedToBeCovered)
        {
            // Null or empty input returns an empty dictionary without touching the covering
            // registry.
            var ret = new Dictionary<TickerInSegment, RejectReasons?>();
            if (tickersNeedToBeCovered == null || !tickersNeedToBeCovered.Any())
            {
                return ret;
            }

            // From here on, both loops and the final unblocking use only the tickers that Block
            // returns, not the ones requested.
            tickersNeedToBeCovered = _coveringRegistry.Block(tickersNeedToBeCovered);
            try
            {
                var tickersThatHadOrdersToCancel = false;
                foreach (var tick in tickersNeedToBeCovered)
                {
                    // The cancels for every ticker are sent before the first covering order. One
                    // true result from the sender is enough to pause once for all tickers.
                    tickersThatHadOrdersToCancel |= CancelActiveOrders(tick.Ticker, tick.SegmentId);
                }
                if (tickersThatHadOrdersToCancel)
                {
                    // The pause blocks the calling thread and happens at most once per DoCover
                    // call.
                    System.Threading.Thread.Sleep(280); //Sleep and hope, that orders were cancelled 
                }

                //Buy or sell opposite non-flat positions 
                foreach (var tickerToCover in tickersNeedToBeCovered)
                {
                    // A ticker with no covering order is skipped and never added to ret, so the
                    // finally block unblocks it.
                    var coveringOrder = _coverMessagesBuilder.FindCoveringOrderForNonflatPosition(tickerToCover);
                    if (coveringOrder == null)
                    {
                        continue;
                    }
                    RejectReasons? rejectReasons = null;
                    try
                    {
                        // Example with two tickers: the first covering order is sent and the
                        // second is rejected by risk. ret maps the first to null and the second to
                        // its reason. The first ticker stays blocked until its order update, the
                        // second was released by order id in the catch, and finally unblocks
                        // neither.
                        SendCoveringOrder(coveringOrder);
                    }
                    catch (OrderFailedException e)
                    {
                        rejectReasons = e.Reason;
                        // An order that was not sent gets no update to release its ticker.
                        _coveringRegistry.TryUnblockByOrder(coveringOrder.Id);
                    }
                    ret.Add(tickerToCover, rejectReasons);
                }
               
            }
            finally
            {
                // Tickers that got a covering order sent are in ret and stay blocked until its
                // update. Every other ticker, including one with no non-flat
                // position or one hit by a different exception, is unblocked here so it does not
                // stay locked.
                foreach (var unprocessedTicker in tickersNeedToBeCovered.Except(ret.Keys))
                {
                    _coveringRegistry.Unblock(unprocessedTicker);
                }

            }

            // Keys with a null value had a covering order sent. Keys with a value failed with that
            // reason.
            return ret;
        }

        private void SendCoveringOrder(Order coveringOrder)
        {
            // Place and update times are reset to the current market time here, after any cancel
            // pause in DoCover.
            DateTime now = _timeService.GetTime(coveringOrder.Market);
            coveringOrder.PlaceTime = now;
            coveringOrder.UpdateTime = now;
            logger.Debug("Sending covering order [{0}, {1}, {2}, {3}, {4}]", coveringOrder.Id,
                coveringOrder.Symbol, coveringOrder.Side, coveringOrder.Qty, coveringOrder.SegmentId);

            // The order id is registered before sending. This lets HandleOrderChange release the
            // ticker when the order turns inactive, and lets DoCover release it by id if the send
            // below throws.
            _coveringRegistry.RegisterOrder(coveringOrder.Symbol, coveringOrder.SegmentId, coveringOrder.Id, coveringOrder.TraderId);

            // SendOrder's type, risk, destination and quantity checks still apply through
            // SendOrderInternal, and any failure throws OrderFailedException back to DoCover.
            SendOrderInternal(coveringOrder);
        }

        /// <summary>
        /// OrderUpdated is raised both when an order is sent and when order or status updates
        /// arrive. PositionChanged and OrderExecutionArrived are raised only when messages arrive.
        /// </summary>
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<OrderUpdatedEventArgs> OrderUpdated;
        public event EventHandler<OrderExecutionArrivedEventArgs> OrderExecutionArrived;
        
        public void Handle(Order message, IDictionary<string, string[]> headers)
        {
            TraceMessage(message, headers);
            // Every Handle overload traces the message, then hands the work to the
            // execute-when-ready service, keyed by the message's own segment, market and trader.
            // Nothing touches trader state until that service runs the action.
            _executeWhenReadyService.ExecuteWhenReady(message.CreateSegmentMarketAndLogin(), () => HandleOrderMessage(message));
        }

        public void Handle(OrderStatusUpdate message, IDictionary<string, string[]> headers)
        {
            TraceMessage(message, headers);
            _executeWhenReadyService.ExecuteWhenReady(message.CreateSegmentMarketAndLogin(), () => HandleOrderStatusUpdateMessage(message));
        }

        public void Handle(RiskStatusChanged message, IDictionary<string, string[]> headers)
        {
            TraceMessage(message, headers);
            _executeWhenReadyService.ExecuteWhenReady(message.CreateSegmentMarketAndLogin(), () => HandleRiskStatusChangedMessage(message));
        }

        public void Handle(Position message, IDictionary<string, string[]> headers)
        {
            TraceMessage(message, headers);
            _executeWhenReadyService.ExecuteWhenReady(message.CreateSegmentMarketAndLogin(), () => HandlePositionMessage(message));
        }

        public void Handle(Execution message, IDictionary<string, string[]> headers)
        {
            TraceMessage(message, headers);
            _executeWhenReadyService.ExecuteWhenReady(message.CreateSegmentMarketAndLogin(), () => HandleExecutionMessage(message));
        }

        private void TraceMessage(ISegmentMarketAndTraderRelated message, IDictionary<string, string[]> headers)
        {
            // Logs at Trace level the message type, its segment, market and trader, and the sender
            // taken from the headers.
            logger.Trace("Got {0} for [{1}] from {2}"
                , message.GetType().Name
                , message.CreateSegmentMarketAndLogin()
                , headers.From());
        }

        /// <summary>
        /// Каждый раз когда нам приходит сообщение для нового трейдера,
        /// на сервере создаётся новая состояние трейдера, а на клиенте отсутствует (так как оно создаётся вместе с клиентом).
        /// Поэтому при получении сообщения проверяем есть ли в клиенте учетное состояние (TraderState) для трейдера и создаем его если отсутствует.
        /// Поэтому здесь не FindAndDoOrExplode а FindOrCreate
        /// </summary>
        private void HandleOrderMessage(Order message)
        {
            // Serves both single order messages and each order in a trading snapshot.
            logger.Info("Order update arrived from ExeServer {0}", message);

            _activityLog.AddLogRecord(
                $"[ExecutionService] Order update arrived from ExeServer {message}",
                LogMessageType.OrderUpdate);

            HandleOrderChange(message);
        }

        private void HandleOrderChange(Order message)
        {
            // Every inbound order update passes through here, including server rejections of
            // orders sent by SendOrderInternal.
            var state = _registry.FindOrCreate(message.CreateSegmentMarketAndLogin());
            if (state == null)
            {
                logger.Error($"Order status update arrived when there was no TraderState set up (yet)");
                return;
            }
            state.AddOrUpdateOrderAndNotify(message);

            // Any inactive order may be the covering order of a blocked ticker, so
            // TryUnblockByOrder is called for each one. The registry matches the id against those
            // registered by SendCoveringOrder.
            if (!message.IsActive)
            {
                _coveringRegistry.TryUnblockByOrder(message.Id);
            }

            // Rejections are also written to the activity log, together with the server's message
            // and reason.
            if (message.Status == OrderStatus.Rejected)
            {
                logger.Info("Order {0} rejected by system: {1}, {2}", message.Id, message.RejectMessage, message.RejectReason);
                _activityLog.AddLogRecord($"[ExecutionService] Order {message.Id} rejected by system: {message.RejectMessage}, {message.RejectReason}",
                    LogMessageType.OrderReject);
            }

            EventUtil.Raise(OrderUpdated, this, new OrderUpdatedEventArgs(message));
        }

        private void HandleOrderStatusUpdateMessage(OrderStatusUpdate message)
        {
            logger.Info("OrderStatusUpdate arrived from ExeServer [{0}]", message);

            var state = _registry.FindOrCreate(message.CreateSegmentMarketAndLogin());
            if (state == null)
            {
                logger.Error($"Order status update arrived when there was no TraderState set up (yet)");
                return;
            }
            
            // The trader state applies the update to its stored order and returns that order, or
            // null when it did not process the update.
            var updatedOrder = state.HandleOrderStatusUpdate(message);

            if (updatedOrder == null)
            {
                logger.Warn("Order update {0} was not processed", message);
            }

            EventUtil.Raise(OrderUpdated, this, new OrderUpdatedEventArgs(updatedOrder));
        }

        private void HandleRiskStatusChangedMessage(RiskStatusChanged message)
        {
            var segmentMarketAndLogin = message.CreateSegmentMarketAndLogin();
            // Only the trader state's risk status changes. No event is raised for it.
            var sts = _registry.FindOrCreate(segmentMarketAndLogin);
            if (sts == null)
            {
                logger.Error("No STS to handle {0} for {1}", "RiskStatusChanged", segmentMarketAndLogin);
                return;
            }

            sts.UpdateRiskStatus(message.RiskStatus);   
        }
        private void HandlePositionMessage(Position message)
        {
            logger.Info("Position arrived from ExeServer [{0}]", message);

            #region Get state
            var state = _registry.FindOrCreate(message.CreateSegmentMarketAndLogin());
            if (state == null)
            {
                logger.Error("Position message arrived before TraderState was set up!");
                return;
            }
            #endregion

            // The position is stored first, so the unrealized values read for the event already
            // reflect it.
            state.AddOrUpdatePosition(message);
            var positionUnrealizedValues = state.GetPositionUnrealizedValues(message.Symbol);
            EventUtil.Raise(PositionChanged, this, new PositionChangedEventArgs(message, positionUnrealizedValues));
        }

        private void HandleExecutionMessage(Execution message)
        {
            logger.Info("Execution arrived from ExeServer {0}", message);
            _activityLog.AddLogRecord("[ExecutionService] Execution - " + message.ToString(":"), LogMessageType.Connect);

            #region Get state
            var state = _registry.FindOrCreate(message.CreateSegmentMarketAndLogin());
            if (state == null)
            {
                logger.Error("Execution message arrived before TraderState was set up!");
                return;
            }
            #endregion

            // The execution is added to trader state before OrderExecutionArrived is raised, so
            // listeners that read state already see it.
            state.AddExecution(message);

            EventUtil.Raise(OrderExecutionArrived, this, new OrderExecutionArrivedEventArgs(message));
        }

        public void Handle(TradingSnapshot message, IDictionary<string, string[]> headers)
        {
            // Unlike the other handlers, the deferral key here is built from the snapshot's
            // contents and this service's TraderId.
            logger.Debug("Got TradingSnapshot for {0} from {1} - {2}", TraderId, headers.From(), message);

            Guid segmentId;
            MajorMarkets market;
            ExtractSegmentAndMarketFromTradingSnapshot(message, out segmentId, out market);

            // The deferred action only starts a task. Processing therefore runs on the task
            // scheduler, and exceptions from it stay in that task instead of reaching the
            // execute-when-ready service.
            _executeWhenReadyService.ExecuteWhenReady(new SegmentMarketAndLogin(segmentId, market, TraderId), () => Task.Factory.StartNew(() =>
            {
                // Elapsed time is measured from Environment.TickCount around the whole snapshot.
                // Only runs longer than 5000 milliseconds are logged.
                var tickBeforeProcessing = Environment.TickCount;
                HandleTradingSnapshotMessage(message);
                var elapsedTimeMs = OperatingSystemEnvironment.GetTickCount32Past(tickBeforeProcessing);
                if (elapsedTimeMs > 5000)
                {
                    logger.Info("TradingSnapshot for {0} from {1} processed in {2} ms", TraderId, headers.From(), elapsedTimeMs);
                }
            }));

        }

        /// <summary>
        /// Segment and market come from the first order, or if there are none, the first execution,
        /// or if there are none, the first position. An empty snapshot throws, so the caller never
        /// queues work for it. An Unknown market is logged but still returned.
        /// </summary>
        private static void ExtractSegmentAndMarketFromTradingSnapshot(TradingSnapshot message, out Guid segmentId, out MajorMarkets market)
        {
            // Only the first item of the chosen list is read, so a snapshot that mixes segments or
            // markets is keyed by that one item.
            if (message.Orders.Any())
            {
                segmentId = message.Orders[0].SegmentId;
                market = message.Orders[0].Market;
                if (market == MajorMarkets.Unknown)
                {
                    logger.Error("Could not parse market from symbol: {0}", message.Orders[0]);
                }
            }
            else if (message.Executions.Any())
            {
                segmentId = message.Executions[0].SegmentId;
                market = message.Executions[0].Market;
                if (market == MajorMarkets.Unknown)
                {
                    logger.Error("Could not parse market from symbol: {0}", message.Executions[0]);
                }
            }
            else if (message.Positions.Any())
            {
                segmentId = message.Positions[0].SegmentId;
                market = message.Positions[0].Market;
                if (market == MajorMarkets.Unknown)
                {
                    logger.Error("Could not parse market from symbol: {0}", message.Positions[0]);
                }
            }
            else
            {
                throw new ArgumentException("TradingSnapshot doesn't contains any orders, executions and positions");
            }
        }

        private void HandleTradingSnapshotMessage(TradingSnapshot message)
        {
            // Positions are applied first, then orders, then executions. Each item goes through
            // the same handler as a single message, so it is logged and raises its own event.
            // There is no further deferral, because this already runs inside the deferred task.
            foreach (var position in message.Positions)
            {
                HandlePositionMessage(position);
            }

            foreach (var order in message.Orders)
            {
                HandleOrderMessage(order);
            }

            foreach (var execution in message.Executions)
            {
                HandleExecutionMessage(execution);
            }
        }
    }
}
