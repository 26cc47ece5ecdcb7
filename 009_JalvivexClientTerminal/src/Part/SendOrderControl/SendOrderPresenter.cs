/*
 * Coordinates a send-order form by keeping the linked ticker's market data subscriptions in step
 * with the link and the account, and by turning a send click into a main order plus optional
 * stop-loss and take-profit orders. Subscriptions come from three sources: a level 1 quote lookup,
 * a bid/ask stream whose last prices are kept here, and a server-side warm-up per account, segment
 * and ticker. SetLink and HandleAccountChanged move these subscriptions, and HandleViewDestroyed
 * releases them. The constructor hands the view this presenter as its observer, so view events
 * route back here. Sends go through the execution service of the current trader or of a
 * subordinated trader, and results are reported through the OrderSent event and success/failure
 * metrics.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;
using IDisposable = System.IDisposable;
using Jalvivex.Common.Utils;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    /// <summary>
    /// Serves as the observer the view calls back, as a disposable presenter, and as an order input
    /// control through which other code can read order parameters and set quantity or focus.
    /// </summary>
    public class SendOrderPresenter : ISendOrderObserver, IDisposablePresenter, IOrderInputControl
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly SendOrderModel model;
        private readonly ISendOrderView view;

        private readonly IExecutionServiceRouter executionServiceRouter;
        private readonly ICurrentUserService currentUserService;
        private readonly ILevel1PushProvider level1Provider;
        private readonly IDataService dataService;
        private readonly ITradingModeIdentity tradingModeIdentity;
        private readonly ExecutionWarmUpService executionWarmUpService;
        private readonly SendOrderMetricsSender metricsSender;

        /// <summary>
        /// Last bid and ask prices for the linked ticker, taken from OnBidAskQuote. They are reset
        /// to 0 when the link changes, and 0 is treated as an unknown price when linked orders are
        /// built.
        /// </summary>
        private decimal bid, ask;
        /// <summary>
        /// Handle returned by FindLevel1Quote. It is disposed and cleared by CancelL1QSubscription
        /// before a new lookup is taken and when the view is destroyed.
        /// </summary>
        private IDisposable disposableObject;

        public SendOrderPresenter(SendOrderModel model, ISendOrderView view,
            IExecutionServiceRouter executionServiceRouter, ICurrentUserService currentUserService, ILevel1PushProvider level1Provider,
            IDataService dataService, ILinkableExecutionQueryService executionQueryService, IDestinationsProvider destinationsProvider,
            ITradingModeIdentity tradingModeIdentity, IEasyToBorrowService easyToBorrowService, ExecutionWarmUpService executionWarmUpService,
            SendOrderMetricsSender metricsSender)
        {
            this.model = model;
            this.view = view;
            this.executionServiceRouter = executionServiceRouter;
            this.currentUserService = currentUserService;
            this.level1Provider = level1Provider;
            this.dataService = dataService;
            this.tradingModeIdentity = tradingModeIdentity;
            this.executionWarmUpService = executionWarmUpService;
            this.metricsSender = metricsSender;

            // Init runs after every field is assigned, so the presenter is fully set up if the
            // view calls back into it.
            this.view.Init(this, model, currentUserService, executionQueryService, destinationsProvider, easyToBorrowService);
        }

        /// <summary>
        /// Releases everything bound to the old ticker first: the bid/ask subscription and the
        /// warm-up for the current account, with prices zeroed. It then stores the new link. An
        /// empty ticker, an unknown market or an empty segment stops here, leaving the form with no
        /// subscriptions. Otherwise it warms up, resets the model, replaces the level 1 lookup and
        /// subscribes to bid/ask.
        /// </summary>
        public void SetLink(LinkInfo newLinkInfo)
        {
            if (!String.IsNullOrEmpty(model.LinkInfo.Ticker))
            {
                dataService.UnsubscribeBidAskQuote(model.LinkInfo.Ticker, OnBidAskQuote);
                // Must run before model.LinkInfo is replaced, because TearDownIfNeeded reads the
                // segment and ticker from model.LinkInfo and would otherwise unsubscribe the new
                // ticker.
                TearDownIfNeeded(model.Account);
                bid = 0;
                ask = 0;
            }
            model.LinkInfo = newLinkInfo;
            if (String.IsNullOrEmpty(newLinkInfo.Ticker) || SymbolUtils.GetMarket(newLinkInfo.Ticker) == MajorMarkets.Unknown ||
                newLinkInfo.SegmentOrMarket == SegmentOrMarket.Empty)
            {
                return;
            }
            // Runs after the assignment because WarmUpIfNeeded reads the new link from the model.
            WarmUpIfNeeded();
            model.Reset();
            CancelL1QSubscription();
            this.disposableObject = level1Provider.FindLevel1Quote(newLinkInfo.Ticker, OnLevel1Quote);
            if (!string.IsNullOrEmpty(newLinkInfo.Ticker))
            {
                try
                {
                    // A DataSubscriptionError is swallowed, so the form stays usable. Bid and ask
                    // then stay 0, and any send that adds stop-loss or take-profit orders is
                    // refused for an unknown price.
                    dataService.SubscribeBidAskQuote(newLinkInfo.Ticker, OnBidAskQuote);
                }
                catch (DataSubscriptionError)
                {
                    // ok
                }
            }
        }

        /// <summary>
        /// The segment is derived from the link and the current trading mode. A blank or whitespace
        /// account skips the call.
        /// </summary>
        private void WarmUpIfNeeded()
        {
            // should check in this way because WarmUp may be called on Loaded event before Account is set
            if (!String.IsNullOrWhiteSpace(model.Account))
            {
                executionWarmUpService.SubscribeLevel1FromServersIfNeeded(model.Account, model.LinkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                    model.LinkInfo.Ticker);
            }
        }

        /// <summary>
        /// Takes the account as a parameter so HandleAccountChanged can release the subscription
        /// made under the previous account. The segment and ticker still come from model.LinkInfo.
        /// </summary>
        private void TearDownIfNeeded(string account)
        {
            // should check in this way because TearDown may be called on incorrect account change before Account is set
            if (!String.IsNullOrEmpty(account))
            {
                executionWarmUpService.UnsubscribeLevel1FromServers(account, model.LinkInfo.GetSegmentId(tradingModeIdentity.TradingMode),
                    model.LinkInfo.Ticker);
            }
        }

        /// <summary>
        /// A null quote is logged and dropped, so the model keeps its last level 1 values.
        /// </summary>
        private void OnLevel1Quote(string symbol, Level1Quote level1Quote)
        {
            if (level1Quote == null)
            {
                logger.Error("[SendOrderPresenter] Null level1Quote arrived. Skipping.");
                return;
            }

            model.UpdateFromLevel1Quote(level1Quote);
        }

        public void HandleLoaded()
        {
        }

        /// <summary>
        /// Acts only while a ticker is linked. It tears down under the old account, then warms up
        /// under whatever account the model now holds.
        /// </summary>
        public void HandleAccountChanged(string oldAccount)
        {
            if (!String.IsNullOrWhiteSpace(model?.LinkInfo?.Ticker))
            {
                TearDownIfNeeded(oldAccount);
                WarmUpIfNeeded();
            }
        }

        /// <summary>
        /// Clears the field after disposing, so repeated calls do nothing.
        /// </summary>
        private void CancelL1QSubscription()
        {
            if (this.disposableObject != null)
            {
                this.disposableObject.Dispose();
                this.disposableObject = null;
            }
        }

        /// <summary>
        /// Mirrors the teardown step of SetLink, then disposes the view.
        /// </summary>
        public void HandleViewDestroyed()
        {
            CancelL1QSubscription();
            if (!String.IsNullOrEmpty(model.LinkInfo.Ticker))
            {
                dataService.UnsubscribeBidAskQuote(model.LinkInfo.Ticker, OnBidAskQuote);
                TearDownIfNeeded(model.Account);
            }

            view.Dispose();
        }

        /// <summary>
        /// Quotes for any other symbol are ignored, such as a late quote for a previous ticker. Bid
        /// and ask update independently, so a quote with no ask leaves the previous ask in place.
        /// </summary>
        private void OnBidAskQuote(object sender, BidAskQuoteEventArgs e)
        {
            if (e.Quote.Symbol == model.LinkInfo.Ticker)
            {
                if (e.Quote.Bid != null)
                {
                    bid = (decimal) e.Quote.Bid.Price;
                }

                if (e.Quote.Ask != null)
                {
                    ask = (decimal) e.Quote.Ask.Price;
                }
            }
        }

        #region ISendOrderObserver

        /// <summary>
        /// Raised once for each order sent and once for each failure; exactly one of orderId and
        /// rejectMessage is non-null.
        /// </summary>
        public event EventHandler<SendOrderEventArgs> OrderSent;

        private void RaiseOrderSent(string orderId, string rejectMessage)
        {
            EventUtil.Raise(OrderSent, this, new SendOrderEventArgs(orderId, rejectMessage));
        }

        private void NotifyOrderSentSuccessfully(string orderId)
        {
            metricsSender.SendMetric(SendOrderMetricsSender.OrderProducingWay.Level2, true);
            RaiseOrderSent(orderId, null);
        }

        private void NotifyErrorSendingOrder(string rejectMessage)
        {
            metricsSender.SendMetric(SendOrderMetricsSender.OrderProducingWay.Level2, false);
            RaiseOrderSent(null, rejectMessage);
        }

        /// <summary>
        /// Aborts on an unknown market, then reports the first field error from CheckFields. It
        /// then chooses a reference price and derives stop-loss and take-profit prices from it.
        /// Next it picks an execution service and builds the main order with its optional
        /// dependants. Nothing is sent if linked orders are requested while the reference price is
        /// 0.
        /// </summary>
        public void OnOrderSendButtonClick()
        {
            var market = SymbolUtils.GetMarket(model.LinkInfo.Ticker);
            if (market == MajorMarkets.Unknown)
            {
                logger.Info("Send button click failed for link {0}", model.LinkInfo);
                return;
            }

            string checkFieldsError = CheckFields();
            if (!string.IsNullOrEmpty(checkFieldsError))
            {
                NotifyErrorSendingOrder(checkFieldsError);
                return;
            }

            // CheckFields rejects only a null or Unknown destination, so an empty one reaches here
            // and falls back to the market's name.
            string destination = model.Destination;
            if (string.IsNullOrEmpty(destination))
            {
                destination = market.ToString();
            }

            logger.Info("Send button clicked for link {0}", model.LinkInfo);
            var tradingSegment = model.LinkInfo.GetSegmentId(tradingModeIdentity.TradingMode);

            decimal sharePrice;
            // A market order uses the price it would trade against: the ask for a buy and the bid
            // for a sell. Other types use the price typed into the form.
            if (model.OrderType == OrderType.Market)
            {
                sharePrice = model.Side == Side.Buy ? ask : bid;
            }
            else
            {
                sharePrice = model.SharePrice;
            }

            var isBuy = (model.Side == Side.Buy);
            decimal stopLossPrice = 0;
            decimal takeProfitPrice = 0;

            // The model values are per-share distances from sharePrice. For a buy at 10.00 with
            // offsets of 0.50 and 1.00, the stop is 9.50 and the take-profit is 11.00. For a sell
            // with the same offsets, they are 10.50 and 9.00.
            if (isBuy)
            {
                stopLossPrice = sharePrice - model.ShareStopLossPrice;
                takeProfitPrice = sharePrice + model.ShareTakeProfitPrice;
            }
            else
            {
                stopLossPrice = sharePrice + model.ShareStopLossPrice;
                takeProfitPrice = sharePrice - model.ShareTakeProfitPrice;
            }

            // A manager trades through the service of the trader in model.Account, while any other
            // user trades through their own service.
            var executionService = currentUserService.IsManagerSync()
                ? executionServiceRouter.FindOrAddSubordinatedTraderExecutionService(model.Account)
                : executionServiceRouter.FindOrAddCurrentTraderExecutionService();

            if (executionService == null)
            {
                logger.Warn("Can't find execution service for the {0}", model.Account);
                NotifyErrorSendingOrder(Strings.T("Unable to trade on behalf of the trader {0}", model.Account));
                return;
            }

            var order = executionService.CreateOrderRequest(model.LinkInfo.Ticker, tradingSegment);
            order.Destination = destination;
            order.DisplayQty = model.DisplayQty;
            order.Side = model.Side;
            order.Qty = model.Qty;
            // The main order takes its price and trigger from the model fields, not from
            // sharePrice.
            order.Price = (double) model.SharePrice;
            order.TriggerPrice = (double) model.ShareStopPrice;
            order.OrderType = model.OrderType;

            List<OrderRequest> dependentOrders = new List<OrderRequest>();

            // Both the stop and the profit requests are always built, but each is sent only if its
            // flag is set.
            var stopOrder = executionService.CreateOrderRequest(model.LinkInfo.Ticker, tradingSegment);
            stopOrder.TriggerPrice = (double) stopLossPrice;
            stopOrder.OrderType = OrderType.StopLoss;

            var profitOrder = executionService.CreateOrderRequest(model.LinkInfo.Ticker, tradingSegment);
            profitOrder.Price = (double) takeProfitPrice;
            profitOrder.OrderType = OrderType.Limit;

            if (model.SendStopLossOrder)
            {
                dependentOrders.Add(stopOrder);
            }

            if (model.SendTakeProfitOrder)
            {
                dependentOrders.Add(profitOrder);
            }

            // When both are requested, each is added to the other's dependencies with
            // DependentOrderCancelling.
            if (model.SendStopLossOrder && model.SendTakeProfitOrder)
            {
                stopOrder.OrderDependencies.Add(profitOrder.OrderId, OrderDependencyType.DependentOrderCancelling);
                profitOrder.OrderDependencies.Add(stopOrder.OrderId, OrderDependencyType.DependentOrderCancelling);
            }

            // Dependants copy the main order's destination, display quantity and quantity, and
            // take the opposite side. The main order lists each one with BackOrderActivation.
            if (dependentOrders.Count > 0)
            {
                foreach (var stop in dependentOrders)
                {
                    stop.Destination = destination;
                    stop.DisplayQty = model.DisplayQty;
                    stop.Side = isBuy ? Side.Sell : Side.Buy;
                    stop.Qty = model.Qty;

                    order.OrderDependencies.Add(stop.OrderId, OrderDependencyType.BackOrderActivation);
                }

                // This check comes after the dependencies are wired but before anything is sent.
                // It only applies when linked orders exist.
                if (sharePrice == 0)
                {
                    NotifyErrorSendingOrder(Strings.T("Can't send linked orders: don't know current price of {0}", model.LinkInfo.Ticker));
                    return;
                }
            }

            // Puts the main order first so it is sent before its dependants.
            dependentOrders.Insert(0, order);

            SendOrders(dependentOrders, executionService);
        }

        /// <summary>
        /// Sends in sequence and reports each success right after its SendOrder call. An
        /// OrderFailedException ends the loop with one error naming the reason. Orders sent before
        /// the failure stay sent, and the rest are not sent.
        /// </summary>
        private void SendOrders(IEnumerable<OrderRequest> orders, IExecutionService executionService)
        {
            try
            {
                foreach (OrderRequest orderRequest in orders)
                {
                    executionService.SendOrder(orderRequest);
                    NotifyOrderSentSuccessfully(orderRequest.OrderId);
                }
            }
            catch (OrderFailedException ex)
            {
                NotifyErrorSendingOrder(Strings.T("Order rejected: {0}",  DisplayNameHelper.GetEnumValueDisplayName(ex.Reason)));
            }
        }

        /// <summary>
        /// Returns the first failing rule's message, checked in the order destination, order type,
        /// quantity and account. It returns an empty string when all pass. The destination is
        /// compared to Unknown's name without regard to case.
        /// </summary>
        private string CheckFields()
        {
            if (model.Destination == null || model.Destination.ToUpper() == MajorMarkets.Unknown.ToString().ToUpper())
            {
                logger.Info("Send button click failed for link {0}. Destination is unknown", model.LinkInfo);
                return Strings.T("Order Destination undefined");
            }
            if (model.OrderType == OrderType.Unknown)
            {
                logger.Info("Send button click failed for link {0}. OrderType is undefined", model.LinkInfo);
                return Strings.T("Order OrderType undefined");
            }
            if (model.Qty <= 0)
            {
                logger.Info("Send button click failed for link {0}. Quantity={1}", model.LinkInfo, model.Qty);
                return Strings.T("Order Invalid Quantity");
            }
            if (string.IsNullOrEmpty(model.Account))
            {
                logger.Info("Send button click failed for link {0}. Quantity={1}, Account={2}", model.LinkInfo, model.Qty, model.Account);
                return Strings.T("Trader isn't specified");
            }
            return string.Empty;
        }

        /// <summary>
        /// Always looks up the subordinated trader service for model.Account, whatever the user's
        /// role. It cancels active orders for the linked ticker and segment.
        /// </summary>
        public void OnCancelAllButtonClick()
        {
            logger.Info("Cancel All button clicked for link {0} and trader {1}", model.LinkInfo, model.Account);
            if (String.IsNullOrEmpty(model.Account))
            {
                logger.Info("CancelAll skipped: no trader specified");
                return;
            }

            var execService = executionServiceRouter.FindOrAddSubordinatedTraderExecutionService(model.Account);
            if (execService == null)
            {
                logger.Warn("CancelAll skipped: failed to find execution service for {0}", model.Account);
                return;
            }

            execService.CancelActiveOrders(model.LinkInfo.Ticker, model.LinkInfo.GetSegmentId(tradingModeIdentity.TradingMode));
        }

        #endregion

        public void ApplySettings(ISendOrderControlSettingsFrontend newSettings)
        {
            view.ApplySettings(newSettings);
        }

        #region IOrderInputControl

        public IOrderParametersInfo OrderParameters => model;

        public void FocusElement(OrderFormElement element)
        {
            // Focusing is run through the view model's DoActionInResolver instead of calling the
            // view directly.
            view.ViewModel.DoActionInResolver(()=> view.FocusElement(element));
        }

        /// <summary>
        /// The model converts the quantity by units, and then the view handles focus and selection.
        /// </summary>
        public void SetQty(long newQty, SizeUnits units, bool focus = true, bool selectAll = false)
        {
            model.SetQty(newQty, units);
            view.SetQtyFocus(focus, selectAll);
        }

        public bool IsQtyFocused => view.IsQtyFocused;

        /// <summary>
        /// Reports a status obtained elsewhere through the same event, without sending a metric.
        /// </summary>
        public void DisplayOrderStatus(string orderId, string rejectMessage)
        {
            RaiseOrderSent(orderId, rejectMessage);
        }

        #endregion
    }
}
