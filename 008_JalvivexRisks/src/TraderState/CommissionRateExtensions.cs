/*
 * Wraps a commission rate in the value type a broker calculator expects: a plain CommissionValue,
 * or a per-lot value when the calculator uses lot values.
 */
using System.Linq;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;

namespace Jalvivex.Risks.TraderState
{
    public static class CommissionRateExtensions
    {
        public static CommissionValue ToCommissionValue(this double commissionRate,
            IBrokerCommissionCalculator calculator, MajorMarkets market)
        {
            if (!calculator.UseCommissionLotValue)
            {
                return new CommissionValue(commissionRate);
            }

            // CommissionLotValue gets lot 100 for US-based markets and 1 for any other market.
            if (SymbolUtils.UsBasedMarkets.Contains(market))
            {
                return new CommissionLotValue(100UL, commissionRate);
            }

            return new CommissionLotValue(1UL, commissionRate);
        }
    }
}
