/*
 * Nasdaq fee calculator fixed to the USMID market, passing on the given symbols info provider.
 */
using Jalvivex.Common.InstrumentsInfo;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public class UsMidNasdaqFeeCalculator : NasdaqFeeCalculator
    {
        public UsMidNasdaqFeeCalculator(ISymbolsInfoProvider symbolsProvider) : base(symbolsProvider, MajorMarkets.USMID)
        {
        }
    }
}
