/*
 * Drives each order validator with a hand-set validation context and asserts the RejectReasons it
 * returns, or null for acceptance. Check builds a default 100-share market buy when no order is
 * given and unwraps the result's Reason. The context defaults to the main session and to the same
 * limits from Params for both trader and subordinate. Most cases probe a limit at its edge,
 * exactly at it and one unit past it, so the expected outcomes show which limits are inclusive.
 */
using System;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Risks;
using Jalvivex.Risks.MarketState;
using Jalvivex.Risks.RiskManagement;
using Jalvivex.Risks.RiskManagement.Common;
using Jalvivex.Risks.RiskManagement.Limits;
using Jalvivex.Risks.RiskManagement.UsSpecific;
using Xunit;

namespace Jalvivex.Tests.Risks
{
	public class ValidatorsTests
	{
		// Stands in for 001's ClientValidationContext, which RiskManagement hands to every validator.
		private class Context : IValidationContext
		{
			public ulong MaxLocate { get; set; }
			public ulong? UsedLocateIfAccepted { get; set; }
			public bool IsClosingOrder { get; set; }
			public bool IsRevertingOrder { get; set; }
			/// <summary>
			/// Both parameter sets default to Params(), so trader and subordinate validators meet
			/// the same limits unless a test replaces one.
			/// </summary>
			public ITradingParameters TraderParams { get; set; } = Params();
			public ITradingParameters SubordinateTraderParams { get; set; } = Params();
			public bool HasOwnAccount { get; set; }
			public BorrowState? BorrowState { get; set; }
			public bool LowAverageDayVolume { get; set; }
			public TotalPositionOnMarket GetExchangePositionSync() => null;
			public Level1Quote CurrentLevel1 { get; set; }
			/// <summary>
			/// The main session is where day buying power applies; pre-market and post-market
			/// switch the limit to night buying power.
			/// </summary>
			public MarketTradingSessionState CurrentTradingSessionState { get; set; } = MarketTradingSessionState.MainSession;
			public bool IsCloseOrdersOnly { get; set; }
			public bool IsAutoBlocked { get; set; }
			public double OrderBuyingPower { get; set; }
			public double UsedBuyingPower { get; set; }
			public IReadonlyPosition TraderPosition { get; set; }
			public bool HasUsages { get; set; }
			public int OpenTraderPositionsCount { get; set; }
			public double NetDayPnL { get; set; }
			public double GrossDayPnL { get; set; }
			public long QtyLeftToBuy { get; set; }
			public long QtyLeftToSell { get; set; }
			public long PositionQty { get; set; }
			public double MarketOnCloseBPUsed { get; set; }
		}

		// Day BP 1000, night BP 500, 100 shares per order, 300 per position, stop loss 200, 3 open positions.
		private static ImmutableTradingParameters Params(RiskManagementStyle style = RiskManagementStyle.Intraday, bool blocked = false) =>
			new ImmutableTradingParameters("t1", "1", "es", Guid.NewGuid(), 1000, 500, 100, 300, 200, 3, 1.5, style, 0, blocked, 0);

		/// <summary>
		/// Each order gets a fresh segment id and status New. The default of 100 shares sits
		/// exactly at the order share limit.
		/// </summary>
		private static Order Order(Side side = Side.Buy, long qty = 100, OrderType type = OrderType.Market, string symbol = "AAA~US") =>
			new Order { Id = "o1", TraderId = "t1", Symbol = symbol, SegmentId = Guid.NewGuid(), Side = side, Qty = qty, OrderType = type, Status = OrderStatus.New };

		/// <summary>
		/// Returns null when the validator accepts, otherwise the reason of its rejection.
		/// </summary>
		private static RejectReasons? Check(IOrderValidator validator, Context context, Order order = null) =>
			validator.Validate(order ?? Order(), context)?.Reason;

		[Fact]
		public void BlockedUsersAreRefused()
		{
			Assert.Equal(RejectReasons.OrderNotAllowedForTrader, Check(new BlockedUserValidator(), new Context { TraderParams = Params(blocked: true) }));
			Assert.Null(Check(new BlockedUserValidator(), new Context()));
			// Auto-blocking comes from the context, not from the trading parameters, and has its
			// own reason.
			Assert.Equal(RejectReasons.UserIsAutoBlocked, Check(new AutoBlockedUserValidator(), new Context { IsAutoBlocked = true }));
			Assert.Null(Check(new AutoBlockedUserValidator(), new Context()));
		}

		[Fact]
		public void CloseOnlyRefusesOpeningOrdersAndEndsValidationOfClosingOnes()
		{
			Assert.Equal(RejectReasons.OnlyClosingOrdersAllowed, Check(new ClosingOrdersValidator(), new Context { IsCloseOrdersOnly = true }));
			Assert.Null(Check(new ClosingOrdersValidator(), new Context()));
			// A closing order under close-only throws StopValidationException instead of returning
			// a result, which is how it ends further validation.
			Assert.Throws<StopValidationException>(() => Check(new ClosingOrdersValidator(), new Context { IsClosingOrder = true, IsCloseOrdersOnly = true }));
		}

		[Fact]
		public void GeneralOrderFieldsAreChecked()
		{
			var validator = new GeneralOrderValidator();
			var noSymbolMarket = Order(symbol: "AAA");
			var limitWithoutPrice = Order(type: OrderType.Limit);
			var stopWithoutTrigger = Order(type: OrderType.Stop);
			var noSegment = Order();
			noSegment.SegmentId = Guid.Empty;
			// Each order breaks one field. Zero quantity is reported as InvalidSecurity, a stop
			// without a trigger price gets the limit-price reason, and an empty segment Guid gives
			// SegmentIsNotSet.
			Assert.Equal(RejectReasons.OrderValidationError, Check(validator, new Context(), Order(type: OrderType.Unknown)));
			Assert.Equal(RejectReasons.InvalidSecurity, Check(validator, new Context(), Order(qty: 0)));
			Assert.Equal(RejectReasons.InvalidDestination, Check(validator, new Context(), noSymbolMarket));
			Assert.Equal(RejectReasons.LimitOrderWithoutLimitPrice, Check(validator, new Context(), limitWithoutPrice));
			Assert.Equal(RejectReasons.LimitOrderWithoutLimitPrice, Check(validator, new Context(), stopWithoutTrigger));
			Assert.Equal(RejectReasons.SegmentIsNotSet, Check(validator, new Context(), noSegment));
			Assert.Null(Check(validator, new Context()));
		}

		[Fact]
		public void BuyingPowerIsDayBuyingPowerInSessionAndNightBuyingPowerOutside()
		{
			var validator = new BuyingPowerValidator();
			// Day limit 1000: used 600 plus 401 for the order is 1001 and is refused, while 600 +
			// 400 = 1000 is accepted, so the limit is inclusive.
			Assert.Equal(RejectReasons.TooMuchReservedBp, Check(validator, new Context { UsedBuyingPower = 600, OrderBuyingPower = 401 }));
			Assert.Null(Check(validator, new Context { UsedBuyingPower = 600, OrderBuyingPower = 400 }));
			// Post-market the night limit 500 applies: 300 + 201 is refused and 300 + 200 is
			// accepted.
			var night = new Context { CurrentTradingSessionState = MarketTradingSessionState.PostMarket, UsedBuyingPower = 300, OrderBuyingPower = 201 };
			Assert.Equal(RejectReasons.TooMuchReservedNightPower, Check(validator, night));
			night.OrderBuyingPower = 200;
			Assert.Null(Check(validator, night));
		}

		[Fact]
		public void SubordinateBuyingPowerLimitsApply()
		{
			var validator = new SubordinateBuyingPowerValidator();
			// Same arithmetic against the subordinate's parameters, with its own reasons;
			// pre-market counts as night as well.
			Assert.Equal(RejectReasons.SubordinateTraderBuyingPowerExceeded, Check(validator, new Context { UsedBuyingPower = 600, OrderBuyingPower = 401 }));
			Assert.Null(Check(validator, new Context { UsedBuyingPower = 600, OrderBuyingPower = 400 }));
			var night = new Context { CurrentTradingSessionState = MarketTradingSessionState.PreMarket, UsedBuyingPower = 300, OrderBuyingPower = 201 };
			Assert.Equal(RejectReasons.SubordinateTraderNightBuyingPowerExceeded, Check(validator, night));
		}

		[Fact]
		public void MarketOnCloseOrdersMustFitTheNightBuyingPowerLeft()
		{
			var validator = new MarketOnCloseValidator();
			// MOC buying power already used, 300, plus 201 exceeds the night limit 500. The
			// default market order passes the same context because only MarketOnClose orders are
			// checked.
			var context = new Context { MarketOnCloseBPUsed = 300, OrderBuyingPower = 201 };
			Assert.Equal(RejectReasons.TooMuchReservedNightPower, Check(validator, context, Order(type: OrderType.MarketOnClose)));
			Assert.Null(Check(validator, context));
			context.OrderBuyingPower = 200;
			Assert.Null(Check(validator, context, Order(type: OrderType.MarketOnClose)));
		}

		[Fact]
		public void OrderAndPositionShareLimits()
		{
			Assert.Equal(RejectReasons.OrderShareLimit, Check(new OrderShareLimitValidator(), new Context(), Order(qty: 101)));
			Assert.Null(Check(new OrderShareLimitValidator(), new Context(), Order(qty: 100)));

			var validator = new PositionShareLimitValidator();
			// Position limit 300: position 150 plus 100 still to buy plus 50 is 300 and passes,
			// while 51 more is refused.
			var context = new Context { TraderPosition = new Position { Qnty = 150 }, QtyLeftToBuy = 100 };
			Assert.Equal(RejectReasons.PositionShareLimit, Check(validator, context, Order(qty: 51)));
			Assert.Null(Check(validator, context, Order(qty: 50)));
			// Selling counts down: 150 - 100 - 350 = -300 passes, while a 351 sell reaches -301
			// and is refused.
			context.QtyLeftToSell = -100;
			Assert.Equal(RejectReasons.PositionShareLimit, Check(validator, context, Order(Side.Sell, 351)));
			Assert.Null(Check(validator, context, Order(Side.Sell, 350)));
		}

		[Fact]
		public void OpenPositionsAreLimitedUnlessTheSymbolIsInUse()
		{
			var validator = new MaxOpenPositionsValidator();
			// Three open positions reach the limit of 3; HasUsages lets the order through, and two
			// positions leave room.
			Assert.Equal(RejectReasons.MaxOpenPositions, Check(validator, new Context { OpenTraderPositionsCount = 3 }));
			Assert.Null(Check(validator, new Context { OpenTraderPositionsCount = 3, HasUsages = true }));
			Assert.Null(Check(validator, new Context { OpenTraderPositionsCount = 2 }));
		}

		[Fact]
		public void OrdersWithoutAPriceAreRefusedUnlessReverting()
		{
			var validator = new PriceNotPresentValidator();
			// With zero order buying power the order is treated as having no price unless
			// IsRevertingOrder is set; any positive buying power passes.
			Assert.Equal(RejectReasons.PriceNotPresent, Check(validator, new Context()));
			Assert.Null(Check(validator, new Context { IsRevertingOrder = true }));
			Assert.Null(Check(validator, new Context { OrderBuyingPower = 1 }));
		}

		[Fact]
		public void StopLossBlocksNewExposureOnNetOrGrossLoss()
		{
			var validator = new StopLossValidator();
			// Stop loss 200: a net day PnL of -200 reaches it and blocks a new order, closing
			// orders still pass, and -199 stays inside the limit.
			Assert.Equal(RejectReasons.StopLossValidationError, Check(validator, new Context { NetDayPnL = -200, GrossDayPnL = 0 }));
			Assert.Null(Check(validator, new Context { NetDayPnL = -200, IsClosingOrder = true }));
			Assert.Null(Check(validator, new Context { NetDayPnL = -199 }));
			// Under the Gross style the gross day PnL is compared instead, with net at 0.
			var gross = new Context { TraderParams = Params(RiskManagementStyle.Gross), NetDayPnL = 0, GrossDayPnL = -200 };
			Assert.Equal(RejectReasons.StopLossValidationError, Check(validator, gross));
		}

		[Fact]
		public void SpecialOrdersAreRefusedOnceTheOtherSideFilled()
		{
			var validator = new CloseSpecialOrderValidator();
			var filledBuy = Order(type: OrderType.MarketOnClose);
			// The first MOC buy passes and is marked Filled only after the call. The sell below is
			// checked with a fresh context, so its refusal rests on what this same validator saw
			// in the earlier call.
			Assert.Null(Check(validator, new Context(), filledBuy));
			filledBuy.Status = OrderStatus.Filled;
			// The sell has the same trader and symbol as the buy, on the other side, with its own
			// id.
			var sell = Order(Side.Sell, type: OrderType.CloseAtPrevClose);
			sell.Id = "o2";
			Assert.Equal(RejectReasons.ReplaceOrdersNotAllowed, Check(validator, new Context(), sell));
			// A fresh OpenSpecialOrderValidator has seen no order and accepts an A_Open sell.
			Assert.Null(Check(new OpenSpecialOrderValidator(), new Context(), Order(Side.Sell, type: OrderType.A_Open)));
		}

		[Fact]
		public void UsSymbolRules()
		{
			Assert.Equal(RejectReasons.InstrumentHaveLowAverageDayVolume, Check(new LowAverageDayVolumeValidator(), new Context { LowAverageDayVolume = true }));
			Assert.Null(Check(new LowAverageDayVolumeValidator(), new Context()));

			var toNyse = Order();
			toNyse.Destination = "NYSE";
			// A market order routed to NYSE is refused, while a MarketOnClose order to the same
			// destination passes.
			Assert.Equal(RejectReasons.NyseValidationError, Check(new NyseValidator(), new Context(), toNyse));
			toNyse.OrderType = OrderType.MarketOnClose;
			Assert.Null(Check(new NyseValidator(), new Context(), toNyse));

			var hedge = new SmartHedgeValidator();
			// 37 shares is not a multiple of ten. A closing order for exactly the position's 37
			// shares passes, and a UTEX symbol falls outside the rule.
			Assert.Equal(RejectReasons.CommonAllocationOrderQtyMustBeMultipleOfTen, Check(hedge, new Context(), Order(qty: 37)));
			Assert.Null(Check(hedge, new Context { IsClosingOrder = true, PositionQty = -37 }, Order(qty: 37)));
			Assert.Null(Check(hedge, new Context(), Order(qty: 37, symbol: "AAA~UTEX")));
		}

		[Fact]
		public void ShortSalesNeedLocatesAndRespectTheUptickRule()
		{
			var locates = new SellOrShortOnHardToBorrowValidator();
			// Hard-to-borrow with 500 locates: a short sale using 501 is refused, one using 500
			// passes, and a buy needs no locates.
			var htb = new Context { BorrowState = BorrowState.HTB, MaxLocate = 500, UsedLocateIfAccepted = 501 };
			Assert.Equal(RejectReasons.LocatesExceeded, Check(locates, htb, Order(Side.SellShort)));
			Assert.Null(Check(locates, htb, Order(Side.Buy)));
			htb.UsedLocateIfAccepted = 500;
			Assert.Null(Check(locates, htb, Order(Side.SellShort)));

			var uptick = new UptickRuleValidator();
			// Uptick rule on an easy-to-borrow symbol: a MOC sell is refused, a market sell
			// passes, and HasOwnAccount lifts the refusal.
			var etb = new Context { BorrowState = BorrowState.ETB, CurrentLevel1 = new Level1Quote { IsUpTickRuleEnabled = true } };
			Assert.Equal(RejectReasons.UptickRuleValidationError, Check(uptick, etb, Order(Side.Sell, type: OrderType.MarketOnClose)));
			Assert.Null(Check(uptick, etb, Order(Side.Sell)));
			etb.HasOwnAccount = true;
			Assert.Null(Check(uptick, etb, Order(Side.Sell, type: OrderType.MarketOnClose)));
		}
	}
}
