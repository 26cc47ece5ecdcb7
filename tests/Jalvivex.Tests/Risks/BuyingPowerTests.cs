/*
 * Checks the buying power a segment trader state keeps when its calculator prices orders from a
 * stub level 1 quote of bid 9.9 and ask 10. The cases are a new market buy, the same order once
 * filled and held as a position, a sell larger than the position, a missing quote, and a limit
 * order at its own price. The State subclass fills the constructor for a US segment and trader t1,
 * and lets the test write positions straight into InternalPositions.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.Fees;
using Jalvivex.Risks.TraderState;
using Xunit;

namespace Jalvivex.Tests.Risks
{
	public class BuyingPowerTests
	{
		/// <summary>
		/// Returns the one Quote field for any ticker and market, and reports false when it is
		/// null. Subscribe and Unsubscribe do nothing, so no quote update ever reaches the state.
		/// </summary>
		public class Level1 : ILevel1Provider
		{
			public Level1Quote Quote;
			public event EventHandler<QuoteUpdatedEventArgs> QuoteUpdated;
			public bool TryGetLevel1Quote(string ticker, MajorMarkets market, out Level1Quote quote) => (quote = Quote) != null;
			public void Subscribe(string symbol, EventHandler<QuoteUpdatedEventArgs> action) { }
			public void Unsubscribe(string symbol, EventHandler<QuoteUpdatedEventArgs> action) { }
		}

		private class Pos : CommonPosition
		{
			/// <summary>
			/// Wraps a ready Position as the position object, passing null for the base
			/// constructor's other collaborators.
			/// </summary>
			public Pos(Position position, ILevel1Provider level1) : base(null, position.Symbol, null, null, level1) => InternalPosition = position;
			public override void RecalculateCommission(CommissionValue commission) { }
		}

		// Joined as 001's ClientSegmentTraderStateFactory joins its trader states.
		private class State : SegmentTraderState<Pos>
		{
			public State(ILevel1Provider level1) : base(new SegmentMarketAndLogin(Guid.NewGuid(), MajorMarkets.USMARKET, "t1"), null,
				new ClientSideBuyingPowerCalculatorProxy(new SpotMarketCalculator(level1, MajorMarkets.USMARKET)), new ShareVolumeCalculator(), level1, null) { }
			public override TraderRiskStatus RiskStatus => TraderRiskStatus.WithinRiskLimits;
			public override IEnumerable<IReadonlyExecution> Executions => Array.Empty<IReadonlyExecution>();
			/// <summary>
			/// Replaces any position already held under the same symbol.
			/// </summary>
			public void SetPosition(Position position) => InternalPositions[position.Symbol] = new Pos(position, Level1Provider);
		}

		/// <summary>
		/// Trader t1 matches the State's trader; the orders start as New market orders with nothing
		/// executed.
		/// </summary>
		private static Order Order(string id, Side side, long qty) =>
			new Order { Id = id, TraderId = "t1", Symbol = "AAA~US", Side = side, Qty = qty, OrderType = OrderType.Market, Status = OrderStatus.New };

		[Fact]
		public void UsedBuyingPowerAfterAnOrderAndAfterItsFill()
		{
			var level1 = new Level1 { Quote = new Level1Quote { Quote = new BidAskQuote { Symbol = "AAA~US",
				Bid = new PriceSizeTime { Price = 9.9 }, Ask = new PriceSizeTime { Price = 10 } } } };
			var state = new State(level1);

			var buy = Order("b1", Side.Buy, 100);
			// A market buy is priced at the ask: 100 × 10 = 1000.
			Assert.Equal(1000, state.NewOrderBuyingPower(buy), 9);
			state.AddOrUpdateOrderAndNotify(buy);
			Assert.Equal(1000, state.GetUsedBuyingPower(), 9);

			buy.ExecutedQty = 100;
			buy.Status = OrderStatus.Filled;
			state.AddOrUpdateOrderAndNotify(buy);
			state.SetPosition(new Position { Symbol = "AAA~US", Qnty = 100, AggregatedExecutions = 1000, UsedBuyingPower = 1000 });
			// Once the position carries the 1000, the filled order adds nothing more, so the total
			// stays 1000 rather than 2000.
			Assert.Equal(1000, state.GetUsedBuyingPower(), 9);

			// Selling what is held (up to twice the position) takes no more buying power; beyond that it does.
			var sell = Order("s1", Side.Sell, 250);
			// The first 2 × 100 = 200 shares need nothing; the other 250 − 200 = 50 are priced at
			// the bid: 50 × 9.9 = 495.
			Assert.Equal(50 * 9.9, state.NewOrderBuyingPower(sell), 9);
			state.AddOrUpdateOrderAndNotify(sell);
			// The open sell adds its 495 to the position's 1000, giving 1495.
			Assert.Equal(1000 + 50 * 9.9, state.GetUsedBuyingPower(), 9);

			level1.Quote = null;
			// With no quote, a market order can't be priced.
			Assert.Throws<Level1QuoteUndefinedException>(() => state.NewOrderBuyingPower(Order("b2", Side.Buy, 1)));
		}

		[Fact]
		public void ALimitOrderCountsAtItsOwnPrice()
		{
			var level1 = new Level1 { Quote = new Level1Quote { Quote = new BidAskQuote { Symbol = "AAA~US",
				Bid = new PriceSizeTime { Price = 9.9 }, Ask = new PriceSizeTime { Price = 10 } } } };
			var buy = Order("b1", Side.Buy, 100);
			buy.OrderType = OrderType.Limit;
			buy.Price = 9.5;

			// The limit price replaces the ask: 100 × 9.5 = 950, not 1000.
			Assert.Equal(950, new SpotMarketCalculator(level1, MajorMarkets.USMARKET).GetOrderBuyingPower(buy), 9);
		}
	}
}
