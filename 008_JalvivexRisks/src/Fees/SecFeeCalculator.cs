/*
 * Charges the SEC fee on non-buy executions, using the market's rate from the context's rates
 * cache, and stores it under the "SEC" key of the draft exchange fees.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class SecFeeCalculator : AbstractExchangeFeesCalculator
    {
        // static vars
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        // methods
        public SecFeeCalculator(MajorMarkets market)
            : base(market)
        {
        }

        public override void UpdateFees(Execution execution, CalculationContext context)
        {
            if (execution.Side == Side.Buy)
            {
                return;
            }

            double sec = context.ExchangeRatesCache.GetSecRate(this.Market);
            // Example: rate 20 on 100 shares at 50 gives 20 × 5000 / 1000000 = 0.1.
            execution.DraftExchFees.SetEcnFee("SEC", sec * execution.ExecutedQty * execution.ExecutedPrice / 1000000);
            logger.Debug("Used SEC rate: {0}", sec);
        }
    }
}
