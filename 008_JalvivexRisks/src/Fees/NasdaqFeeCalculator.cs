/*
 * Writes a flat NASDAQ fee entry from the market's NASDAQ rate, without multiplying it by
 * quantity. The entry is zeroed unless the symbols provider marks the symbol as a NASDAQ
 * instrument and the context has no related executions.
 */
using Jalvivex.Common.InstrumentsInfo;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class NasdaqFeeCalculator : AbstractExchangeFeesCalculator
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ISymbolsInfoProvider _symbolsProvider;

        public NasdaqFeeCalculator(ISymbolsInfoProvider symbolsProvider, MajorMarkets market) : base(market)
        {
            _symbolsProvider = symbolsProvider;
        }

        public override void UpdateFees(Execution execution, CalculationContext context)
        {
            var nasdaqRate = context.ExchangeRatesCache.GetNasdaqRate(Market);
            // apply fee only for nasdaq symbols
            // and only for first execution on cumulative qty of any incoming execution after overnight
            if (!_symbolsProvider.IsNsdqInstrument(execution.Symbol) || context.HasRelatedExecutions)
            {
                nasdaqRate = 0;
            }

            // The entry is written even when the rate was zeroed, so an execution that does not
            // qualify gets an explicit zero NASDAQ fee.
            execution.DraftExchFees.SetEcnFee("NASDAQ", nasdaqRate);
            logger.Debug("Used NASDAQ rate: {0}", nasdaqRate);
        }
    }
}
