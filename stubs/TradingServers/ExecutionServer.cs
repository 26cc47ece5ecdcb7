// Stand-in for the trading servers, which this repository doesn't hold: the execution server (ES).
// After a token login it sends the trader's settings (destinations), trading parameters, a reset
// of the trader's state, the day's orders, executions and positions and the cash balance. Orders are acknowledged; a marketable
// order fills at once at the quote (buy at the ask, sell at the bid), a limit or stop order rests
// until the moving price makes it marketable, or until it is cancelled or replaced. Each fill gives
// the order, an execution, the position and the cash balance. A manager's connection gets the
// messages of every trader it manages.
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.TradingServers
{
	public class ExecutionServer : ProtoServer
	{
		private readonly Settings settings;
		private readonly MarketData market;
		private readonly Accounts accounts;
		private readonly object sync = new object();
		private readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
		private readonly List<Execution> executions = new List<Execution>();
		private readonly Dictionary<(string, string, Guid), Position> positions = new Dictionary<(string, string, Guid), Position>();
		private readonly Dictionary<(string, TradingMarkets), double> cash = new Dictionary<(string, TradingMarkets), double>();

		public ExecutionServer(Settings settings, MarketData market, Accounts accounts) : base("ES", settings.Host, settings.Port("ExecutionServer"))
		{
			this.settings = settings;
			this.market = market;
			this.accounts = accounts;
			AcceptTokenLogins();
			On<TradingParametersDatabaseRequest>((m, ch) => IfLoggedIn(ch, s => Send(accounts.Trading(m), ch)));
			On<EasyToBorrowListRequest>((m, ch) => IfLoggedIn(ch, s => Send(new EasyToBorrowListUpdate
			{
				RequestId = m.RequestId, UploadDateTime = market.StartedUtc,
				EasyToBorrow = market.Symbols.Where(x => market.Data(x).EasyToBorrow).ToList()
			}, ch)));
			On<PrepareToTradeRequest>((m, ch) => IfLoggedIn(ch, s => Send(market.IsKnown(m.Symbol)
				? m.ReturnSuccessfulResponse() : m.ReturnFailedResponse(Strings.T("Unknown symbol {0}", m.Symbol)), ch)));
			On<UnprepareToTradeRequest>((m, ch) => IfLoggedIn(ch, s => Send(market.IsKnown(m.Symbol)
				? m.ReturnSuccessfulResponse() : m.ReturnFailedResponse(Strings.T("Unknown symbol {0}", m.Symbol)), ch)));
			On<BatchPrepareToTradeRequest>((m, ch) => IfLoggedIn(ch, s =>
			{
				var unknown = m.L1List?.FirstOrDefault(symbol => !market.IsKnown(symbol));
				Send(unknown == null ? new BatchPrepareToTradeResponse(m, new Dictionary<string, PrepareToTradeResponse>())
					: new BatchPrepareToTradeResponse(m, Strings.T("Unknown symbol {0}", unknown)), ch);
			}));
			On<Order>((m, ch) => Locked(ch, s => NewOrder(s, m, ch)));
			On<CancelOrder>((m, ch) => Locked(ch, s =>
			{
				if (!Cancel(s, m.Id))
					Send(new CancellationRejected(m) { RejectReason = CancellationRejectReason.UnknownOrder }, ch);
			}));
			On<ManualCancelOrder>((m, ch) => Locked(ch, s => Cancel(s, m.OrderId)));
			On<ReplaceOrder>((m, ch) => Locked(ch, s => Replace(s, m, ch)));
			On<ManualTradeRequest>((m, ch) => Locked(ch, s =>
			{
				var allowed = Allowed(s, m.TraderId) && market.IsKnown(m.Symbol) && m.ExecutedQty > 0;
				if (allowed)
					Fill(new Order
					{
						Id = "M" + Guid.NewGuid().ToString("N").Substring(0, 12), Symbol = m.Symbol, Side = m.Side, Qty = m.ExecutedQty, OrderType = OrderType.Market,
						Destination = m.Destination, TraderId = m.TraderId.ToLowerInvariant(), SegmentId = m.SegmentId, Currency = Currencies.USD
					}, m.ExecutedPrice, false);
				Send(new StandardResponseMessage
				{
					RequestId = m.RequestId, ResultType = allowed ? RequestResultType.Succeded : RequestResultType.Failed,
					ResultDescription = allowed ? null : Strings.T("Manual trade refused")
				}, ch);
			}));
			market.Ticked += OnTick;
		}

		private void Locked(string channel, Action<Session> handle) => IfLoggedIn(channel, s => { lock (sync) handle(s); });

		private bool Allowed(Session session, string trader) =>
			trader != null && (trader.ToLowerInvariant() == session.Login || accounts.Managed(session.Login).Contains(trader.ToLowerInvariant()));

		private static DateTime Now(string symbol) => MarketData.LocalNow(symbol.GetMarket());

		/// <summary>Sends to every connection of the trader and of its managers that trades in the segment (real or demo).</summary>
		private void Deliver<T>(T message, string trader, Guid segment) where T : class
		{
			foreach (var (channel, session) in Sessions)
				if (session.Segment == segment && (session.Login == trader || accounts.Managed(session.Login).Contains(trader)))
					Send(message, channel);
		}

		protected override void OnLoggedIn(string channel, Session session)
		{
			var traders = accounts.IsManager(session.Login) ? accounts.Managed(session.Login) : new List<string> { session.Login };
			var tradingMarket = MajorMarkets.USMARKET.ToTradingMarket(session.Mode);
			foreach (var trader in traders)
			{
				Send(new InitialTraderSettings { TraderId = trader, DestinationList = new Dictionary<TradingMarkets, string[]> { [tradingMarket] = settings.Destinations } }, channel);
				Send(accounts.Trading(trader, session.Mode), channel);
			}
			// The client adds every execution it is sent, so its trader state is reset before the day's state is sent again.
			Send(new ResetExecution { Market = MajorMarkets.USMARKET }, channel);
			lock (sync)
			{
				foreach (var trader in traders)
				{
					var snapshot = new TradingSnapshot
					{
						Orders = orders.Values.Where(o => o.TraderId == trader && o.SegmentId == session.Segment).Select(o => o.Clone()).ToList(),
						Executions = executions.Where(e => e.TraderId == trader && e.SegmentId == session.Segment).Select(e => e.Clone()).ToList(),
						Positions = positions.Values.Where(p => p.TraderId == trader && p.SegmentId == session.Segment).Select(p => p.Clone()).ToList()
					};
					if (snapshot.Orders.Count + snapshot.Executions.Count + snapshot.Positions.Count > 0)
						Send(snapshot, channel);
				}
				Send(new CashBalanceUpdate(traders.Select(t => new BalanceRecord(t, Cash(t, tradingMarket), tradingMarket)).ToList()), channel);
			}
			Send(new InitialDataBrackets { Uploaded = true }, channel);
		}

		private double Cash(string trader, TradingMarkets tradingMarket) =>
			cash.TryGetValue((trader, tradingMarket), out var balance) ? balance : accounts.StartingCash;

		/// <summary>A refused order goes back rejected to the sender (all the trader's connections when the trader is known).</summary>
		private void Reject(Order order, RejectReasons reason, string text, string channel = null)
		{
			order.Status = OrderStatus.Rejected;
			order.RejectReason = reason;
			order.RejectMessage = Strings.T(text);
			Log.Info(Name, $"order {order.Id} of {order.TraderId} rejected: {text}");
			if (channel != null) Send(order, channel);
			else Deliver(order, order.TraderId, order.SegmentId);
		}

		private void NewOrder(Session session, Order order, string channel)
		{
			order.TraderId = order.TraderId?.ToLowerInvariant();
			order.UpdateTime = Now(order.Symbol ?? "");
			if (!Allowed(session, order.TraderId))
				Reject(order, RejectReasons.OrderNotAllowedForTrader, "Order not allowed for this trader", channel);
			else if (order.SegmentId != session.Segment)
				Reject(order, RejectReasons.PermissionDeniedForMarket, "Order for a segment this connection doesn't trade in", channel);
			else if (order.Id == null || orders.ContainsKey(order.Id))
				Reject(order, RejectReasons.OrderValidationError, "Duplicate or missing order id");
			else if (!market.IsKnown(order.Symbol))
				Reject(order, RejectReasons.InvalidSecurity, $"Unknown symbol {order.Symbol}");
			else if (order.Qty <= 0)
				Reject(order, RejectReasons.InvalidQuantity, "Quantity must be positive");
			else if (order.OrderType != OrderType.Market && order.OrderType != OrderType.Limit && order.OrderType != OrderType.Stop && order.OrderType != OrderType.StopLimit)
				Reject(order, RejectReasons.InvalidOrderType, $"Order type {order.OrderType} is not supported here");
			else if ((order.OrderType == OrderType.Limit || order.OrderType == OrderType.StopLimit) && order.Price <= 0)
				Reject(order, RejectReasons.LimitOrderWithoutLimitPrice, "Limit order without a limit price");
			else
			{
				Accept(order);
				TryFill(order);
			}
		}

		private void Accept(Order order)
		{
			order.Status = OrderStatus.New;
			order.ExecutedQty = 0;
			order.ExchangeOrderId = Guid.NewGuid();
			order.Currency = Currencies.USD;
			orders[order.Id] = order;
			Log.Info(Name, $"order {order.Id} of {order.TraderId}: {order.Side} {order.Qty} {order.Symbol} {order.OrderType} {order.Price}");
			Deliver(order, order.TraderId, order.SegmentId);
		}

		/// <summary>
		/// Fills an active order when the quote allows it: buy at the ask, sell at the bid. A back order waits until
		/// the order that names it (BackOrderActivation) has filled.
		/// </summary>
		private void TryFill(Order order)
		{
			var quote = market.Quote(order.Symbol);
			if (quote == null || !order.IsActive || orders.Values.Any(parent => parent.Status != OrderStatus.Filled && parent.OrderDependencies != null
				&& parent.OrderDependencies.Any(d => d.DependentOrderId == order.Id && d.OrderDependencyType == OrderDependencyType.BackOrderActivation))) return;
			var (bid, ask, last) = quote.Value;
			var buy = order.Side == Side.Buy;
			var price = buy ? ask : bid;
			var type = order.OrderType;
			if (type == OrderType.Stop || type == OrderType.StopLimit)
			{
				if (buy ? last < order.TriggerPrice : last > order.TriggerPrice) return;
				type = type == OrderType.StopLimit ? OrderType.Limit : OrderType.Market;
			}
			if (type == OrderType.Limit && (buy ? price > order.Price : price < order.Price)) return;
			Fill(order, price, true);
		}

		private void Fill(Order order, double price, bool known)
		{
			var now = Now(order.Symbol);
			order.ExecutedQty = order.Qty;
			order.ExecPrice = price;
			order.Status = OrderStatus.Filled;
			order.UpdateTime = now;
			if (known) Deliver(order, order.TraderId, order.SegmentId);
			var execution = new Execution
			{
				Id = order.Id, ExecutionId = "E" + (executions.Count + 1), Symbol = order.Symbol, Side = order.Side, Destination = order.Destination,
				ExecutedQty = order.Qty, ExecutedPrice = price, ExecutionTime = now, OrderType = order.OrderType, TraderId = order.TraderId,
				SegmentId = order.SegmentId, ListingExchange = MajorMarkets.USMARKET, Currency = Currencies.USD, PriceIncrement = MarketData.PriceStep,
				StepPrice = MarketData.PriceStep, ExchangeOrderId = order.ExchangeOrderId, LiquidityFlag = "R"
			};
			executions.Add(execution);
			Log.Info(Name, $"fill {order.Id} of {order.TraderId}: {order.Side} {order.Qty} {order.Symbol} at {price}");
			Deliver(execution, order.TraderId, order.SegmentId);

			var key = (order.TraderId, order.Symbol, order.SegmentId);
			if (!positions.TryGetValue(key, out var position))
				positions[key] = position = new Position { TraderId = order.TraderId, Symbol = order.Symbol, SegmentId = order.SegmentId };
			var signed = order.Side == Side.Buy ? order.Qty : -order.Qty;
			if (position.Qnty != 0 && Math.Sign(position.Qnty) != Math.Sign(signed))
			{
				var average = position.AvgPrice;
				var closed = Math.Min(Math.Abs(signed), Math.Abs(position.Qnty));
				position.RealizedGross += closed * (price - average) * Math.Sign(position.Qnty);
				var remaining = position.Qnty + signed;
				position.AggregatedExecutions = Math.Abs(remaining) * (Math.Sign(remaining) == Math.Sign(position.Qnty) ? average : price);
				position.Qnty = remaining;
			}
			else
			{
				// Aggregated executions are the position's unsigned cost, as Position.AvgPrice and the client's unrealized read them.
				position.AggregatedExecutions += order.Qty * price;
				position.Qnty += signed;
			}
			position.TotalQty += order.Qty;
			position.UpdateTime = now;
			position.UsedBuyingPower = Math.Abs(position.AggregatedExecutions);
			Deliver(position.Clone(), order.TraderId, order.SegmentId);

			var tradingMarket = order.SegmentId.ToTradingMarket();
			var balance = cash[(order.TraderId, tradingMarket)] = Cash(order.TraderId, tradingMarket) - signed * price;
			Deliver(new CashBalanceUpdate(new List<BalanceRecord> { new BalanceRecord(order.TraderId, balance, tradingMarket) }), order.TraderId, order.SegmentId);
		}

		private bool Cancel(Session session, string orderId)
		{
			if (orderId == null || !orders.TryGetValue(orderId, out var order) || !order.IsActive || !Allowed(session, order.TraderId))
				return false;
			order.Status = OrderStatus.Canceled;
			order.UpdateTime = Now(order.Symbol);
			Log.Info(Name, $"order {order.Id} of {order.TraderId} cancelled");
			Deliver(order, order.TraderId, order.SegmentId);
			return true;
		}

		/// <summary>The old order is cancelled and the new one (new price or size) takes its place, or the replace is refused.</summary>
		private void Replace(Session session, ReplaceOrder replace, string channel)
		{
			var fresh = replace.NewOrder;
			if (fresh == null || replace.OldId == null || !orders.TryGetValue(replace.OldId, out var old) || !old.IsActive || !Allowed(session, old.TraderId)
			    || fresh.Id == null || orders.ContainsKey(fresh.Id) || fresh.Qty <= 0 || fresh.Symbol != old.Symbol)
			{
				Send(orders.TryGetValue(replace.OldId ?? "", out var known) ? new ReplaceOrderRejected(known, fresh) : new ReplaceOrderRejected(replace), channel);
				return;
			}
			Cancel(session, old.Id);
			fresh.TraderId = old.TraderId;
			fresh.SegmentId = old.SegmentId;
			fresh.UpdateTime = Now(fresh.Symbol);
			Accept(fresh);
			TryFill(fresh);
		}

		private void OnTick(Tick tick)
		{
			lock (sync)
				foreach (var order in orders.Values.Where(o => o.Symbol == tick.Symbol && o.IsActive).ToList())
					TryFill(order);
		}

		public override void Dispose()
		{
			market.Ticked -= OnTick;
			base.Dispose();
		}
	}
}
