/*
 * Scales a TimeSpan by a double factor, rounding to the nearest tick: 10 s times 1.5 gives 15 s.
 */
using System;

namespace Jalvivex.Common.Utils
{
    public static class TimeSpanExtention
    {
        public static TimeSpan MultiplyBy(this TimeSpan time, double multiplier)
        {
            return TimeSpan.FromTicks(Convert.ToInt64(time.Ticks * multiplier));
        }
    }
}
