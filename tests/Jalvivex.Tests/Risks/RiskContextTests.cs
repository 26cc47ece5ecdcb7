/*
 * Checks that a manager placing an order for a subordinate trader is held to the trader's buying
 * power. A ClientSegmentTraderState for trader t1 with 500 buying power is combined in a
 * ClientValidationContext with the manager's parameters of 400000. Two validators then read that
 * one context and reach opposite results.
 */
using System;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.Fees;
using Jalvivex.Risks.RiskManagement.Limits;
using Xunit;

namespace Jalvivex.Tests.Risks
{
	public class RiskContextTests
	{
		/// <summary>
		/// The same value is passed as both day and night buying power; the share, stop-loss and
		/// position limits are far above this order's size.
		/// </summary>
		private static ImmutableTradingParameters Params(string login, Guid segment, double dayBp) =>
			new ImmutableTradingParameters(login, login, "es1", segment, dayBp, dayBp, 10000, 50000, 20000, 50, 1.5, RiskManagementStyle.Intraday, 0, false, 0);

		[Fact]
		public void AManagersOrderIsCheckedAgainstItsTradersOwnBuyingPower()
		{
			var level1 = new BuyingPowerTests.Level1 { Quote = new Level1Quote { Quote = new BidAskQuote { Symbol = "AAA~US",
				Bid = new PriceSizeTime { Price = 9.9 }, Ask = new PriceSizeTime { Price = 10 } } } };
			var segment = MajorMarkets.USMARKET.ToTradingMarket(TradingMode.Simulation).ToGuid();
			var trader = new ClientSegmentTraderState(new SegmentMarketAndLogin(segment, MajorMarkets.USMARKET, "t1"),
				new PositionResults(level1, MajorMarkets.USMARKET), new ClientSideBuyingPowerCalculatorProxy(new SpotMarketCalculator(level1, MajorMarkets.USMARKET)),
				new ShareVolumeCalculator(), level1, Params("t1", segment, 500));
			var order = new Order { Id = "o1", TraderId = "t1", Symbol = "AAA~US", SegmentId = segment, Side = Side.Buy, Qty = 100,
				OrderType = OrderType.Market, Status = OrderStatus.PendingNew };
			// RiskManagement hands the context the signed-in manager's parameters and the trader's state.
			var context = new ClientValidationContext(order, null, trader, level1, Params("manager", segment, 400000));

			// The plain validator checks against the manager's 400000 and passes. The subordinate
			// validator checks against the trader's 500, which a 100-share market buy at an ask of
			// 10 exceeds.
			Assert.Null(new BuyingPowerValidator().Validate(order, context));
			Assert.Equal(RejectReasons.SubordinateTraderBuyingPowerExceeded, new SubordinateBuyingPowerValidator().Validate(order, context)?.Reason);
		}
	}
}
