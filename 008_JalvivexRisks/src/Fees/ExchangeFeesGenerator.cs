/*
 * Runs the fee calculators whose market matches the execution's market. Each call builds one
 * CalculationContext from the quantities, the shared rates cache and the related executions. Each
 * matching calculator then writes its entries into the execution's draft fees, in the order the
 * calculators were passed to the constructor. Calculators for other markets are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class ExchangeFeesGenerator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IEnumerable<IExchangeFeesCalculator> _calculators;
        private readonly IExchangeRatesCache _ratesCache;

        public ExchangeFeesGenerator(
            IExchangeRatesCache ratesCache,
            params IExchangeFeesCalculator[] calculators)
        {
            // The calculator list is walked here only for trace logging. The params array is
            // stored as given.
            if (logger.IsTraceEnabled)
            {
                logger.Trace("ExchangeFeesGenerator calculators:");
                foreach (var calc in calculators)
                {
                    logger.Trace("Calculator: {0} market: {1}", "calculator", calc.Market);
                }
            }
            _calculators = calculators;
            _ratesCache = ratesCache;
        }

        public void CalculateExchangeFees(
            Execution execution,
            long increasingExecutionQty,
            long decreasingOvernightQty,
            IEnumerable<Execution> relatedExecutions)
        {
            var calculationContext = new CalculationContext(increasingExecutionQty, decreasingOvernightQty, _ratesCache, relatedExecutions);
            logger.Trace("Context for exchange fees calculation for execution {0}: [{1}]", execution.Id, calculationContext);
            // A market can have several calculators, and they run in constructor order, so a later
            // one sees fee entries an earlier one has set. If none match, the draft fees are left
            // unchanged.
            foreach (var calc in _calculators.Where(calc => calc.Market == execution.Market))
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Calculation started: {0} market: {1}", "calculator", calc.Market);
                }
                calc.UpdateFees(execution, calculationContext);
            }

            // When the draft fees are null, a placeholder text is logged instead of the fees.
            logger.Trace("Exchange fees at {0} for execution {1}: ExchFees={2}", execution.Market, execution.Id, execution.DraftExchFees != null ? execution.DraftExchFees.ToString() : "<no exchange fees>");
        }
    }
}
