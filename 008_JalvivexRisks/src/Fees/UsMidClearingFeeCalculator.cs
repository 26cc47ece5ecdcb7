/*
 * Clearing fee calculator fixed to the USMID market, adding nothing else.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public class UsMidClearingFeeCalculator : ClearingFeeCalculator
    {
        public UsMidClearingFeeCalculator() : base(MajorMarkets.USMID)
        {
        }
    }
}
