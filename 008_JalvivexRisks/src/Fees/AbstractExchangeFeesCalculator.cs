/*
 * Base for the per-market fee calculators. It fixes the market at construction, and
 * ExchangeFeesGenerator compares that market with each execution's market before it calls
 * UpdateFees.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public abstract class AbstractExchangeFeesCalculator : IExchangeFeesCalculator
    {
        protected AbstractExchangeFeesCalculator(MajorMarkets market)
        {
            Market = market;
        }

        public MajorMarkets Market { get; private set; }

        public abstract void UpdateFees(Execution execution, CalculationContext context);
    }
}
