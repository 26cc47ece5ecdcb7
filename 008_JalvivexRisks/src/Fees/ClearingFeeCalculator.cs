/*
 * Charges a per-share clearing fee: the market's clearing rate from the rates cache times the
 * executed quantity, stored under the "Clearing" entry of the draft exchange fees.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class ClearingFeeCalculator : AbstractExchangeFeesCalculator
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public ClearingFeeCalculator(MajorMarkets market) : base(market)
        {
        }

        public override void UpdateFees(Execution execution, CalculationContext context)
        {                   
            var clearingRate = context.ExchangeRatesCache.GetClearingRate(Market);
            // Example: a rate of 0.0002 on 500 shares gives 0.1.
            execution.DraftExchFees.SetEcnFee("Clearing", clearingRate*execution.ExecutedQty);
            logger.Debug("Used clearing rate {0}", clearingRate);
        }
    }
}
