/*
 * Read-only queries over a trader state: active orders, non-flat positions, summed position cost,
 * remaining buying power and market/login.
 */
using Jalvivex.Common.Domain;
using NLog;
using System;
using System.Linq;

namespace Jalvivex.Risks.TraderState
{
	public static class ReadonlyTraderStateExtensions
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		public static bool HasActiveOrders(this IReadonlyTraderState state)
		{
			return state.Orders.Any(ord => ord.IsActive);
		}

		public static bool HasNonFlatPositions(this IReadonlyTraderState state)
		{
			return state.Positions.Any(p => p.Qnty != 0);
		}

		public static double GetPositionsCost(this IReadonlyTraderState state)
		{
			// Sum of UsedBuyingPower over all positions, or 0 when there are none.
			return state.Positions.Sum(p => p.UsedBuyingPower);
		}

		public static double GetLeftBuyingPower(this IReadonlyTraderState state)
		{
			// Missing trading parameters return 0 with a warning instead of throwing.
			if (state.TradingParameters == null)
			{
				logger.Warn("Left buying power requested for unknown market or partially loaded user");
				return 0;
			}

			// Clamped at zero: DayBP 1000 with 1200 used gives 0, not -200.
			return Math.Max(0, state.TradingParameters.DayBP - state.GetUsedBuyingPower());
		}

		public static MarketAndLogin GetMarketAndLogin(this IReadonlyTraderState sts)
		{
			return sts.SegmentMarketAndLogin.MarketAndLogin;
		}
	}
}
