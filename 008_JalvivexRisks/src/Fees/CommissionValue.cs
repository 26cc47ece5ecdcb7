/*
 * Commission rate that is never negative: construction throws ArgumentOutOfRangeException for a
 * rate below zero.
 */
using System;

namespace Jalvivex.Risks.Fees
{
    public class CommissionValue
    {
        public CommissionValue(double rate)
        {
            if(rate<0) throw new ArgumentOutOfRangeException("rate");

            Rate = rate;
        }

        public double Rate { get; private set; }
    }
}
