/*
 * Passes the given market to the inherited NSCC fee calculation and adds no logic.
 */
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;

namespace Jalvivex.RiskManagementLib.Fees
{
    public class UsUsdtNsccFeeCalculator : NsccFeeCalculator
    {
        public UsUsdtNsccFeeCalculator(MajorMarkets market) : base(market)
        {
        }
    }
}
