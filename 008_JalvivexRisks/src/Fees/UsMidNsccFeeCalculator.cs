/*
 * NSCC fee calculator fixed to the USMID market, adding nothing else.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public class UsMidNsccFeeCalculator : NsccFeeCalculator
    {
        public UsMidNsccFeeCalculator() : base(MajorMarkets.USMID)
        {
        }
    }
}
