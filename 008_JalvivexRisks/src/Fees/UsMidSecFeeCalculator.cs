/*
 * SEC fee calculator fixed to the USMID market, adding nothing else.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public class UsMidSecFeeCalculator : SecFeeCalculator
    {
        public UsMidSecFeeCalculator() : base(MajorMarkets.USMID)
        {
        }
    }
}
