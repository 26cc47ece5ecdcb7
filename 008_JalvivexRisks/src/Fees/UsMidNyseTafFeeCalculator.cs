/*
 * NYSE TAF fee calculator fixed to the USMID market, adding nothing else.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public class UsMidNyseTafFeeCalculator : NyseTafFeeCalculator
    {
        public UsMidNyseTafFeeCalculator() : base(MajorMarkets.USMID)
        {
        }
    }
}
