/*
 * ECN fee calculator fixed to the USMID market, adding nothing else.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public class UsMidEcnFeesCalculator : EcnFeesCalculator
    {
        public UsMidEcnFeesCalculator() : base(MajorMarkets.USMID)
        {
        }
    }
}
