/*
 * Charges the NYSE/TAF fee as the executed quantity times the market's NYSE/TAF rate, stored under
 * the "NYSE/TAF" entry.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class NyseTafFeeCalculator : AbstractExchangeFeesCalculator
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public NyseTafFeeCalculator(MajorMarkets market) : base(market)
        {
        }

        public override void UpdateFees(Execution execution, CalculationContext context)
        {
            var nyseTafRate = context.ExchangeRatesCache.GetNyseTafRate(Market);
            // Example: 200 shares at a rate of 0.0001 give 0.02.
            execution.DraftExchFees.SetEcnFee("NYSE/TAF", execution.ExecutedQty * nyseTafRate);
            logger.Debug("Used NYSE/TAF rate: {0}", nyseTafRate);
        }
    }
}
