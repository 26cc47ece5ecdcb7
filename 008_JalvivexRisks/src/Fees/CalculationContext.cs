/*
 * Read-only bundle of inputs for one execution's fee calculation: the quantity figures, the rates
 * cache and a flag for related executions. ExchangeFeesGenerator builds one per execution and
 * hands the same instance to every matching calculator.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks.Fees
{
    public class CalculationContext
    {
        public long DecreasingOvernightQty { get; private set; }
        public long IncreasingPositionQty { get; private set; }
        public IExchangeRatesCache ExchangeRatesCache { get; private set; }

        public CalculationContext(long increasingPositionQty, long decreasingOvernightQty, IExchangeRatesCache exchangeRatesCache, IEnumerable<Execution> executions)
        {
            ExchangeRatesCache = exchangeRatesCache;
            DecreasingOvernightQty = decreasingOvernightQty;
            IncreasingPositionQty = increasingPositionQty;
            // A null sequence and an empty sequence both give false. NasdaqFeeCalculator zeroes
            // its fee when this is true.
            HasRelatedExecutions = executions != null && executions.Any();
        }

        public bool HasRelatedExecutions { get; private set; }

        public override string ToString()
        {
            return string.Format("IncreasingPositionQty: {0}, DecreasingOvernightQty: {1}, HasRelatedExecutions: {2}",
                IncreasingPositionQty, DecreasingOvernightQty, HasRelatedExecutions);
        }
    }
}
