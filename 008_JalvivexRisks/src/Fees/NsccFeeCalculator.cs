/*
 * Charges the NSCC fee per started block of 300 shares: the block count times the market's NSCC
 * rate.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class NsccFeeCalculator : AbstractExchangeFeesCalculator
    {
        private const int FeeStep = 300;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public NsccFeeCalculator(MajorMarkets market) : base(market)
        {
        }

        public override void UpdateFees(Execution execution, CalculationContext context)
        {
            // Decimal division, then Ceiling. Examples: 1 to 300 shares count as one step, 301
            // shares as two steps, and 0 shares as zero steps, which gives a zero fee.
            int feeSteps = (int)Math.Ceiling((decimal)execution.ExecutedQty / FeeStep);
            var nsccRate = context.ExchangeRatesCache.GetNsccRate(Market);
            execution.DraftExchFees.SetEcnFee("NSCC", feeSteps * nsccRate);
            logger.Debug("Used NSCC rate: {0}", nsccRate);
        }
    }
}
