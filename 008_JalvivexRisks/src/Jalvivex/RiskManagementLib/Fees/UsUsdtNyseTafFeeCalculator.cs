/*
 * Passes the given market to the inherited NYSE TAF fee calculation and adds nothing else.
 */
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;

namespace Jalvivex.RiskManagementLib.Fees
{
    public class UsUsdtNyseTafFeeCalculator : NyseTafFeeCalculator
    {
        public UsUsdtNyseTafFeeCalculator(MajorMarkets market) : base(market)
        { }
    }
}
