/*
 * Passes the given market to the inherited SEC fee calculation and adds no logic.
 */
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;

namespace Jalvivex.RiskManagementLib.Fees
{
    public class UsUsdtSecFeeCalculator : SecFeeCalculator
    {
        public UsUsdtSecFeeCalculator(MajorMarkets market) : base(market)
        {
        }
    }
}
