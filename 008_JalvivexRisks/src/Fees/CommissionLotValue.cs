/*
 * Commission rate applied per lot of shares. The base class rejects a negative rate, and this
 * constructor rejects a zero lot size, so LotSize is at least one.
 */
using System;

namespace Jalvivex.Risks.Fees
{
    public class CommissionLotValue : CommissionValue
    {
        public CommissionLotValue(ulong lotSize, double ratePerLot)
            : base(ratePerLot)
        {
            if (lotSize == 0)
                throw new ArgumentOutOfRangeException("lotSize");

            LotSize = lotSize;
        }

        public ulong LotSize { get; private set; }

        public override string ToString()
        {
            return string.Format("[{0} per {1} shares]", Rate, LotSize);
        }
    }
}
