/*
 * Turns a hotkey's order parameters into an order form update, a sent order, or both.
 * SupportsEventType and SupportsContext refuse events and windows that lack what the parameters
 * refer to, such as a clicked price level or an order form, so Execute can rely on them. Execute
 * reads the ticker's level 1 quote and starts from the form's cloned parameters or a fresh buffer.
 * FillOrderInfoFromParams then lays the hotkey's choices over it, and the result is either sent
 * through FillOrderRequest, loaded back into the form, or both. Every outcome message passes
 * through ShowMessage. One metric is sent for each Execute that gets past its context checks.
 */
#pragma warning disable 1591

using System;
using Jalvivex.Common.Utils;
using NLog;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
	public class SendOrderCommand : CommandWithParametersBase<OrderCommandParameters>
	{
		public SendOrderCommand(
			ILevel1Provider level1Provider,
			IExecutionServiceRouter executionServiceRouter,
			ICurrentUserService currentUserService,
			ITradingModeIdentity tradingModeIdentity,
			SendOrderMetricsSender sendOrderMetricsSender)
			: base(SendOrderCommandId, OrderCommandsProvider.CategoryInfo)
		{
			this.level1Provider = level1Provider;
			this.executionServiceRouter = executionServiceRouter;
			this.tradingModeIdentity = tradingModeIdentity;
			this.currentUserService = currentUserService;
			this.sendOrderMetricsSender = sendOrderMetricsSender;
		}

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The base class registers the command under this ID.
		/// </summary>
		public const string SendOrderCommandId =  "SendOrder";

		private readonly ILevel1Provider level1Provider;
		private readonly IExecutionServiceRouter executionServiceRouter;
		private readonly ITradingModeIdentity tradingModeIdentity;
		private readonly ICurrentUserService currentUserService;
		private readonly SendOrderMetricsSender sendOrderMetricsSender;

		/// <summary>
		/// Only Place, Load and LoadAndGo have a description, which is the mode's display name. Any
		/// other mode throws InvalidOperationException, and null parameters throw
		/// ArgumentNullException.
		/// </summary>
		public static string GenerateDescription(OrderCommandParameters parameters)
		{
			if (parameters == null) throw new ArgumentNullException("parameters");

			switch (parameters.Mode)
			{
				case OrderCommandMode.Place:
				case OrderCommandMode.Load:
				case OrderCommandMode.LoadAndGo:
					return parameters.Mode.GetEnumValueDisplayName();
				default:
					throw new InvalidOperationException("Unsupported mode");
			}
		}

		/// <summary>
		/// The generic text is used when there are no parameters, then a non-blank user-given Name.
		/// Otherwise the text comes from the mode, so an unsupported mode throws here too.
		/// </summary>
		protected override string GetDescription(OrderCommandParameters parameters)
		{
			if (parameters == null)
				return Strings.T("Load/place an order");

			if (!string.IsNullOrWhiteSpace(parameters.Name))
				return parameters.Name;

			return GenerateDescription(parameters);
		}

		/// <summary>
		/// Overridden to indicate the command's behavior depending on specific input event's params.
		/// This helps to distinguish commands for generic buttons and for specific data points.
		/// </summary>
		/// <param name="eventType">Event type to check if it's supported.</param>
		/// <returns>Whether command supports this event type of producer.</returns>
		protected override bool SupportsEventType(OrderCommandParameters parameters, Type eventType)
		{
			// A side taken from the clicked level, or a limit or stop price taken from it for an
			// order type that uses that price, needs a concrete click. For example, Limit with
			// LimitPriceSource ClickedLevel accepts only IMouseClickEvent, while Market with the
			// same source falls through to the base rule.
			if ((parameters.Side == OrderCommandSide.ClickedLevel || parameters.Side == OrderCommandSide.OppositeLevel)
			    || (parameters.LimitPriceSource == PriceSource.ClickedLevel && (parameters.OrderType == OrderCommandType.Current || parameters.OrderType == OrderCommandType.Limit || parameters.OrderType == OrderCommandType.StopLimit))
			    || (parameters.StopPriceSource == PriceSource.ClickedLevel && (parameters.OrderType == OrderCommandType.Current || parameters.OrderType == OrderCommandType.StopLimit || parameters.OrderType == OrderCommandType.Stop)))
			{
				// Specific click command required
				return typeof (IMouseClickEvent).IsAssignableFrom(eventType);
			}

			return base.SupportsEventType(parameters, eventType);
		}

		/// <summary>
		/// Overridden to indicate the command's behavior in different contexts depending on passed parameters.
		/// This helps to distinguish commands universal to all orderForm and commands specific to levels for example.
		/// </summary>
		/// <param name="context">Event producer to check if it's supported.</param>
		/// <returns>Whether this command supports this producer of the given event.</returns>
		protected override bool SupportsContext(OrderCommandParameters parameters, IEventContext context)
		{
			// The checks run in order and the first refusal wins, so Execute never meets a context
			// these parameters cannot use.
			if (context == null) throw new ArgumentNullException("context");

			// FillOrderInfoFromParams reads priceLevelContext.PriceLevel without a null check, so
			// anything sourced from a clicked level needs an IPriceLevelContext.
			if (!(context is IPriceLevelContext) && (parameters.Side == OrderCommandSide.ClickedLevel || 
			                                         parameters.Side == OrderCommandSide.OppositeLevel || 
			                                         parameters.LimitPriceSource == PriceSource.ClickedLevel || 
			                                         parameters.StopPriceSource == PriceSource.ClickedLevel))
			{
				return false;
			}

			// A spread level gives no side, so FillOrderInfoFromParams would leave the side
			// unchanged. Sending is refused in that case, but plain Load is still allowed.
			if (context is IPriceLevelContext priceLevelContext &&
			    (parameters.Side == OrderCommandSide.ClickedLevel || parameters.Side == OrderCommandSide.OppositeLevel) &&
			    priceLevelContext.PriceLevel.Type == Level2Control.Level2LevelType.Spread &&
			    (parameters.Mode == OrderCommandMode.LoadAndGo || parameters.Mode == OrderCommandMode.Place))
			{
				return false;
			}

			// Any Current or Default source requires an IOrderFormContext; without one these
			// sources are refused.
			if (!(context is IOrderFormContext) && (parameters.DestinationSource == DestinationSource.Current ||
			                                        parameters.DisplayQuantitySource == QuantitySource.Current ||
			                                        parameters.DisplayQuantitySource == QuantitySource.Default ||
			                                        parameters.LimitPriceSource == PriceSource.Current ||
			                                        parameters.OrderType == OrderCommandType.Current ||
			                                        parameters.QuantitySource == QuantitySource.Current ||
			                                        parameters.QuantitySource == QuantitySource.Default ||
			                                        parameters.Side == OrderCommandSide.Current ||
			                                        parameters.StopPriceSource == PriceSource.Current))
			{
				return false;
			}

			// Load modes write the result back into the form, and Execute throws if no form is
			// there.
			if (!(context is IOrderFormContext) && (parameters.Mode == OrderCommandMode.Load || parameters.Mode == OrderCommandMode.LoadAndGo))
			{
				return false;
			}

			// Execute takes the ticker from ILinkContext and throws without it.
			if (!(context is ILinkContext))
			{
				return false;
			}

			return base.SupportsContext(parameters, context);
		}

		/// <summary>
		/// Returns false only when no usable level 1 data is found. After that it returns true even
		/// when the order is refused or rejected, because the user gets a message instead.
		/// </summary>
		protected override bool Execute(OrderCommandParameters parameters, IEventContext context)
		{
			if (context == null) throw new ArgumentNullException("context");
			if (!(context is ILinkContext linkContext)) throw new InvalidOperationException(GetType().Name + " specifically asked not to handle anything that's not ILinkContext, but it got " + context.GetType().Name);
			IOrderFormContext orderFormContext = context as IOrderFormContext;
			IPriceLevelContext priceLevelContext = context as IPriceLevelContext;
			ILevel2WindowContext level2WindowContext = context as ILevel2WindowContext;
			IOrderParametersInfo orderParameters;
			// Stays false on every early return and on any exception, so the metric in finally
			// records a failed attempt unless SendOrder has returned.
			bool orderSent = false;
			try
			{
				Level1Quote level1WithExtra;
				try
				{
					// The market is derived from the ticker itself. A false result means the
					// ticker is unknown or not subscribed.
					if (!level1Provider.TryGetLevel1Quote(linkContext.LinkInfo.Ticker, linkContext.LinkInfo.Ticker.GetMarket(), out level1WithExtra))
					{
						ShowMessage(orderFormContext, null, Strings.T("Ticker doesn't exist, or we didn't subscribe to it ({0})", linkContext.LinkInfo.Ticker));
						return false;
					}
				}
				catch (ArgumentOutOfRangeException)
				{
					// Symbol is empty or not valid
					ShowMessage(orderFormContext, null, Strings.T("Ticker string is empty or invalid ({0})", linkContext.LinkInfo.Ticker));
					return false;
				}

				// A successful lookup can still yield a null quote object, which is treated as
				// missing data.
				if (level1WithExtra == null)
				{
					ShowMessage(orderFormContext, null, Strings.T("Risk validation failed, no data for ticker ({0})", linkContext.LinkInfo.Ticker));
					return false;
				}

				// Order types that use a best-price source need Quote, while FillOrderInfoFromParams
				// leaves such a price as it is without one; this guard covers an explicit order
				// type, and the one below covers the type inherited from the form.
				if (level1WithExtra.Quote == null &&
				    (((parameters.OrderType == OrderCommandType.Limit || parameters.OrderType == OrderCommandType.LimitOnClose || parameters.OrderType == OrderCommandType.LimitOnOpen || parameters.OrderType == OrderCommandType.StopLimit)
				     && (parameters.LimitPriceSource == PriceSource.BestAsk || parameters.LimitPriceSource == PriceSource.BestBid)) ||
				    ((parameters.OrderType == OrderCommandType.Stop || parameters.OrderType == OrderCommandType.StopLimit)
				     && (parameters.StopPriceSource == PriceSource.BestAsk || parameters.StopPriceSource == PriceSource.BestBid)))) {
					ShowMessage(orderFormContext, null, Strings.T("We've got no level 1 quote for ticker while we need best prices ({0})", linkContext.LinkInfo.Ticker));
					return true;
				}

				if (orderFormContext != null)
				{
					// The hotkey's values are filled into the object Clone returns. The form gets
					// them only through Apply in the Load modes below.
					orderParameters = orderFormContext.OrderForm.OrderParameters.Clone();

					// Covers order type Current, where the form decides the type. For example, if
					// the form holds StopLimit, the hotkey's stop source is BestBid and there is
					// no Quote, the order is refused here.
					if (level1WithExtra.Quote == null &&
					    parameters.OrderType == OrderCommandType.Current &&
					    ((orderParameters.OrderType == OrderType.Limit || orderParameters.OrderType == OrderType.LimitOnClose || orderParameters.OrderType == OrderType.LimitOnOpen || orderParameters.OrderType == OrderType.StopLimit) && (parameters.LimitPriceSource == PriceSource.BestAsk || parameters.LimitPriceSource == PriceSource.BestBid)
					     || (orderParameters.OrderType == OrderType.Stop || orderParameters.OrderType == OrderType.StopLimit) && (parameters.StopPriceSource == PriceSource.BestAsk || parameters.StopPriceSource == PriceSource.BestBid))) {
						ShowMessage(orderFormContext, null, Strings.T("We've got no level 1 quote for ticker while we need best prices ({0})", linkContext.LinkInfo.Ticker));
						return true;
					}
				}
				else
				{
					// Without a form, every field the hotkey does not set keeps the buffer's
					// initial value.
					orderParameters = new OrderParametersBuffer();
				}

				FillOrderInfoFromParams(parameters, level1WithExtra, orderParameters, priceLevelContext, level2WindowContext);

				// Plain Load skips sending, so orderSent stays false and the metric reports no
				// order.
				if (parameters.Mode == OrderCommandMode.LoadAndGo || parameters.Mode == OrderCommandMode.Place)
				{
					// Catches a zero quantity from any source, for example a fixed lot count of 0
					// or a form left empty.
					if (orderParameters.Qty <= 0)
					{
						ShowMessage(orderFormContext, null, Strings.T("Quantity is non-positive ({0})", orderParameters.Qty));
						return true;
					}
					
					// A manager trades through the service of the subordinate trader named by the
					// order's Account. Other users trade through their own service.
					var traderManagementExecutionService = currentUserService.IsManagerSync()
						? executionServiceRouter.FindOrAddSubordinatedTraderExecutionService(orderParameters.Account)
						: executionServiceRouter.FindOrAddCurrentTraderExecutionService();

					if (traderManagementExecutionService == null)
					{
						ShowMessage(orderFormContext, null, Strings.T("Unable to trade on behalf of the trader {0}", orderParameters.Account));
						return true;
					}

					// The segment depends on the current trading mode as well as the link.
					OrderRequest orderRequest = traderManagementExecutionService.CreateOrderRequest(linkContext.LinkInfo.Ticker, linkContext.LinkInfo.GetSegmentId(tradingModeIdentity.TradingMode));

					FillOrderRequest(orderRequest, orderParameters);

					// Only OrderFailedException becomes a rejection message. Any other exception
					// propagates, and finally still sends the metric with false.
					try {
						traderManagementExecutionService.SendOrder(orderRequest);
					}
					catch (OrderFailedException exception) {
						ShowMessage(orderFormContext, null, Strings.T("Order rejected: {0}", exception.Reason.GetEnumValueDisplayName()));
						return true;
					}

					// Set only after SendOrder returned without throwing.
					orderSent = true;
					ShowMessage(orderFormContext, orderRequest.OrderId, Strings.T("Success"));
				}
			} finally {
				// Runs on every return and exception inside the try, so one metric is sent per
				// attempt.
				sendOrderMetricsSender.SendMetric(SendOrderMetricsSender.OrderProducingWay.Hotkey, orderSent);
			}

			// LoadAndGo reaches here only after a successful send and then also loads the same
			// parameters into the form. Any early return above skips loading.
			if (parameters.Mode == OrderCommandMode.LoadAndGo || parameters.Mode == OrderCommandMode.Load)
			{
				// SupportsContext refuses Load modes without an order form.
				if (orderFormContext == null) throw new InvalidOperationException("This command requested not to be called if there is no order form, but it nevertheless was.");

				orderFormContext.OrderForm.OrderParameters.Apply(orderParameters);

				// Focus goes to the field the user is expected to fill next: quantity for market
				// types, limit price for limit types and StopLimit, and stop price for Stop. Any
				// other type moves no focus.
				if (parameters.Mode == OrderCommandMode.Load)
				{
					if (orderParameters.OrderType == OrderType.Market || orderParameters.OrderType == OrderType.MarketOnClose || orderParameters.OrderType == OrderType.MarketOnOpen)
						orderFormContext.OrderForm.FocusElement(OrderFormElement.QtyField);
					else if (orderParameters.OrderType == OrderType.Limit || orderParameters.OrderType == OrderType.LimitOnClose || orderParameters.OrderType == OrderType.LimitOnOpen || orderParameters.OrderType == OrderType.StopLimit)
						orderFormContext.OrderForm.FocusElement(OrderFormElement.LimitPriceField);
					else if (orderParameters.OrderType == OrderType.Stop)
						orderFormContext.OrderForm.FocusElement(OrderFormElement.StopPriceField);
				}
			}

			return true;
		}

		/// <summary>
		/// Overwrites only the fields whose source is not Default; all others keep the form's
		/// values, or the fresh buffer's values when there is no form. A best-price source is
		/// skipped while there is no quote, as the order types that use it were refused before.
		/// </summary>
		private void FillOrderInfoFromParams(OrderCommandParameters parameters, Level1Quote level1Quote, IOrderParametersInfo orderParameters, IPriceLevelContext priceLevelContext, ILevel2WindowContext level2WindowContext)
		{
			if (parameters.DestinationSource == DestinationSource.Fixed)
				orderParameters.Destination = parameters.FixedDestination;

			// ClickedLevel does not need a Quote. A source not listed in the switch leaves the
			// price as it was, and only the increment is added. For example, BestBid with a bid of
			// 10.00 and an increment of 0.01 gives a SharePrice of 10.01.
			if (parameters.LimitPriceSource != PriceSource.Current && (level1Quote.Quote != null || parameters.LimitPriceSource == PriceSource.ClickedLevel))
			{
				switch (parameters.LimitPriceSource) {
					case PriceSource.BestAsk:
						orderParameters.SharePrice = (decimal) level1Quote.Quote.Ask.Price;
						break;
					case PriceSource.BestBid:
						orderParameters.SharePrice = (decimal) level1Quote.Quote.Bid.Price;
						break;
					case PriceSource.ClickedLevel:
						orderParameters.SharePrice = (decimal) priceLevelContext.PriceLevel.Price;
						break;
				}

				orderParameters.SharePrice += (decimal) parameters.LimitPriceIncrement;
			}

			// Same rules as the limit price, applied to the stop price with its own source and
			// increment.
			if (parameters.StopPriceSource != PriceSource.Current && (level1Quote.Quote != null || parameters.StopPriceSource == PriceSource.ClickedLevel))
			{
				switch (parameters.StopPriceSource) {
					case PriceSource.BestAsk:
						orderParameters.ShareStopPrice = (decimal) level1Quote.Quote.Ask.Price;
						break;
					case PriceSource.BestBid:
						orderParameters.ShareStopPrice = (decimal) level1Quote.Quote.Bid.Price;
						break;
					case PriceSource.ClickedLevel:
						orderParameters.ShareStopPrice = (decimal) priceLevelContext.PriceLevel.Price;
						break;
				}

				orderParameters.ShareStopPrice += (decimal) parameters.StopPriceIncrement;
			}

			// Current keeps the type from the form, or from the fresh buffer.
			if (parameters.OrderType != OrderCommandType.Current)
			{
				switch (parameters.OrderType)
				{
					case OrderCommandType.Limit:
						orderParameters.OrderType = OrderType.Limit;
						break;
					case OrderCommandType.LimitOnClose:
						orderParameters.OrderType = OrderType.LimitOnClose;
						break;
					case OrderCommandType.LimitOnOpen:
						orderParameters.OrderType = OrderType.LimitOnOpen;
						break;
					case OrderCommandType.Market:
						orderParameters.OrderType = OrderType.Market;
						break;
					case OrderCommandType.MarketOnClose:
						orderParameters.OrderType = OrderType.MarketOnClose;
						break;
					case OrderCommandType.MarketOnOpen:
						orderParameters.OrderType = OrderType.MarketOnOpen;
						break;
					case OrderCommandType.Stop:
						orderParameters.OrderType = OrderType.Stop;
						break;
					case OrderCommandType.StopLimit:
						orderParameters.OrderType = OrderType.StopLimit;
						break;
				}
			}

			// The quantity and display quantity rules sit inside this block. A hotkey with side
			// Current therefore keeps the existing quantities whatever its quantity sources say.
			if (parameters.Side != OrderCommandSide.Current)
			{
				switch (parameters.Side)
				{
					case OrderCommandSide.Buy:
						orderParameters.Side = Side.Buy;
						break;
					case OrderCommandSide.Sell:
						orderParameters.Side = Side.Sell;
						break;
					case OrderCommandSide.Short:
						orderParameters.Side = Side.SellShort;
						break;
					case OrderCommandSide.ClickedLevel:
						// Clicking an ask level sells and clicking a bid level buys. A spread
						// level leaves the side unchanged.
						if (priceLevelContext.PriceLevel.Type != Level2Control.Level2LevelType.Spread)
							orderParameters.Side = priceLevelContext.PriceLevel.Type == Level2Control.Level2LevelType.Ask ? Side.Sell : Side.Buy;
						break;
					case OrderCommandSide.OppositeLevel:
						if (priceLevelContext.PriceLevel.Type != Level2Control.Level2LevelType.Spread)
							orderParameters.Side = priceLevelContext.PriceLevel.Type == Level2Control.Level2LevelType.Ask ? Side.Buy : Side.Sell;
						break;
				}

				// Runs after the side is set because the default quantity calculator takes the
				// side.
				if (parameters.QuantitySource != QuantitySource.Current)
				{
					if (parameters.QuantitySource == QuantitySource.FixedQuantity)
					{
						if (parameters.QuantityUnit == QuantityUnit.Shares)
							orderParameters.Qty = parameters.FixedQuantity;
						else
							// Lots size override
							orderParameters.Qty = (long) (parameters.FixedQuantity * level1Quote.LotSize);
					}
					else if (parameters.QuantitySource == QuantitySource.Default && level2WindowContext != null)
					{
						orderParameters.Qty = level2WindowContext.QtyCalculator.GetDefaultQuantity(orderParameters.Side);
					}
				}

				// Uses the same QuantityUnit as the order quantity.
				if (parameters.DisplayQuantitySource != QuantitySource.Current)
				{
					if (parameters.DisplayQuantitySource == QuantitySource.FixedQuantity)
					{
						if (parameters.QuantityUnit == QuantityUnit.Shares)
							orderParameters.DisplayQty = parameters.FixedDisplayQuantity;
						else
							// Lots size override
							orderParameters.DisplayQty = (long) (parameters.FixedDisplayQuantity * level1Quote.LotSize);
					}
					else if (parameters.DisplayQuantitySource == QuantitySource.Default && level2WindowContext != null)
					{
						orderParameters.DisplayQty = level2WindowContext.QtyCalculator.GetDefaultQuantity(orderParameters.Side);
					}
				}
			}
		}

		/// <summary>
		/// Copies both prices whatever the order type, converting them from decimal to the
		/// request's double fields.
		/// </summary>
		private void FillOrderRequest(OrderRequest orderRequest, IOrderParametersInfo orderParameters)
		{
			orderRequest.Destination = orderParameters.Destination;
			orderRequest.DisplayQty = orderParameters.DisplayQty;
			orderRequest.Side = orderParameters.Side;
			orderRequest.Qty = orderParameters.Qty;
			orderRequest.Price = (double) orderParameters.SharePrice;
			orderRequest.TriggerPrice = (double) orderParameters.ShareStopPrice;
			orderRequest.OrderType = orderParameters.OrderType;
		}

		/// <summary>
		/// Always logs the message. The form shows it only when there is one; failure messages pass
		/// a null order ID.
		/// </summary>
		private void ShowMessage(IOrderFormContext orderFormContext, string orderId, string rejectMessage)
		{
			logger.Info("Order send command for order id = '{0}' sent this message = '{1}'", orderId, rejectMessage);

			if (orderFormContext == null)
				return;

			orderFormContext.OrderForm.DisplayOrderStatus(orderId, rejectMessage);
		}
	}
}
