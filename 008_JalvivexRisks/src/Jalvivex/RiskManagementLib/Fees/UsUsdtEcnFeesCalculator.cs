/*
 * Passes the given market to the inherited ECN fee calculation and adds nothing else.
 */
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;

namespace Jalvivex.RiskManagementLib.Fees
{
    public class UsUsdtEcnFeesCalculator : EcnFeesCalculator
    {
        public UsUsdtEcnFeesCalculator(MajorMarkets market) : base(market)
        {

        }
    }
}
