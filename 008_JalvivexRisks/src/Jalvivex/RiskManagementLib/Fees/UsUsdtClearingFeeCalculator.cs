/*
 * Ties the inherited clearing-fee calculation to the market given at construction and adds no
 * behaviour of its own.
 */
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;

namespace Jalvivex.RiskManagementLib.Fees
{
    public class UsUsdtClearingFeeCalculator : ClearingFeeCalculator
    {
        public UsUsdtClearingFeeCalculator(MajorMarkets market) : base(market)
        {
        }
    }
}
