/*
 * Computes a per-lot broker commission from a CommissionLotValue and writes it onto the execution
 * before returning it.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using NLog;

namespace Jalvivex.Risks.Fees
{
    public class ShareVolumeCalculator : IBrokerCommissionCalculator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public double CalculateBrokerCommission(Execution execution, CommissionValue commission)
        {
            // The type check comes first, so a wrong commission type throws even for a null
            // execution.
            if (!(commission is CommissionLotValue volumeCommission))
            {
                throw new ArgumentException("You must use CommissionLotValue", nameof(commission));
            }

            if (execution == null)
            {
                return 0;
            }

            // Example: 250 shares at rate 1 per lot of 100 gives 2.5.
            execution.Comission = (execution.ExecutedQty * volumeCommission.Rate) / volumeCommission.LotSize;
            logger.Info("Commission for sharedvolume execution [{0}] equals to {1} (commision rate={2}, exchange fees={3})",
                execution, execution.Comission, commission, execution.DraftExchFees?.Sum ?? 0);

            return execution.Comission;
        }

        public bool UseCommissionLotValue => true;
    }
}
