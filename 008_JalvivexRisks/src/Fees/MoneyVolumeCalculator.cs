/*
 * Broker commission proportional to money volume: price times quantity times rate, stored on the
 * execution and returned. A null execution yields zero and changes nothing.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class MoneyVolumeCalculator : IBrokerCommissionCalculator
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public double CalculateBrokerCommission(Execution execution, CommissionValue commission)
        {
            if (execution == null)
                return 0;

            // Example: price 20, 100 shares and rate 0.001 give 2.0.
            execution.Comission = execution.ExecutedPrice * execution.ExecutedQty * commission.Rate;
            logger.Info("Commission for moneyvolume execution [{0}] equals to {1} (commision rate={2}, exchange fees={3})", execution, execution.Comission,
                commission.Rate, execution.DraftExchFees?.Sum ?? 0);
            return execution.Comission;
        }

        public bool UseCommissionLotValue { get { return false; } }
    }
}
