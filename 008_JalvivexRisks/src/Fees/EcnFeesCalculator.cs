/*
 * Sets the execution's default ECN fee from a rate found by destination and liquidity flag. When
 * no such rate exists, it falls back to the market's default ECN rate.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class EcnFeesCalculator : AbstractExchangeFeesCalculator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public EcnFeesCalculator(MajorMarkets market) : base(market)
        {
            
        }

        public override void UpdateFees(Execution execution, CalculationContext context)
        {
            double? specialEcnRate = null;
            if (!string.IsNullOrEmpty(execution.LiquidityFlag))
            {
                // The lookup runs only when a liquidity flag is present; a null or empty flag goes
                // straight to the default-rate path.
                specialEcnRate = context.ExchangeRatesCache.FindEcnRate(Market, execution.Destination, execution.LiquidityFlag);
            }

            // For destinations starting with BATS or BYX that already carry a default ECN fee, the
            // existing fee is kept unless a flag-specific rate was found.
            if (specialEcnRate == null && execution.Destination != null && ((execution.Destination.StartsWith("BATS") || execution.Destination.StartsWith("BYX")) &&
                     execution.DraftExchFees.DefaultEcnFee != null))
            {
                    logger.Debug("ECN rate not used");
                    return;
            }

            var ecnRate = specialEcnRate ?? context.ExchangeRatesCache.GetDefaultEcnRate(Market);
            // The rate is in cents per share, so dividing by 100 gives dollars. Example: 0.3 cents
            // times 1000 shares, divided by 100, gives 3.0.
            execution.DraftExchFees.DefaultEcnFee = ecnRate * execution.ExecutedQty / 100 /*cent in dollar*/ ;
            logger.Debug("Used {0} ECN rate: {1}", specialEcnRate == null ? "default" : "calculated", ecnRate);
        }
    }
}
