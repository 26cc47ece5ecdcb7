/*
 * Lock-free helpers that raise or lower a shared int or long to a new sample only when the sample
 * is larger or smaller. Each one retries a compare-exchange until it succeeds or the stored value
 * already passes the sample.
 */
using System.Threading;

namespace Jalvivex.Common.Utils
{
    public static class InterlockedUtils
    {
        /// <summary>
        ///     Assign a value if greater than one, which is more efficiently then a lock
        /// </summary>
        /// <param name="max"></param>
        /// <param name="newSample"></param>
        public static void InterlockedSetMax(ref int max, int newSample)
        {
            // Each pass rereads max. Suppose max is 5, the sample is 8, and another thread sets
            // max to 10 first: the exchange then does nothing, and the loop ends because 8 > 10 is
            // false.
            for (var sample = max; newSample > sample; sample = max)
                Interlocked.CompareExchange(ref max, newSample, sample);
        }

        public static void InterlockedSetMin(ref int min, int newSample)
        {
            for (var sample = min; newSample < sample; sample = min)
                Interlocked.CompareExchange(ref min, newSample, sample);
        }

        public static void InterlockedSetMax(ref long max, long newSample)
        {
            // Interlocked.Read gives an atomic 64-bit read, which a plain read of a long does not
            // guarantee on 32-bit platforms.
            for (var sample = Interlocked.Read(ref max); newSample > sample; sample = Interlocked.Read(ref max))
                Interlocked.CompareExchange(ref max, newSample, sample);
        }

        public static void InterlockedSetMin(ref long min, long newSample)
        {
            for (var sample = Interlocked.Read(ref min); newSample < sample; sample = Interlocked.Read(ref min))
                Interlocked.CompareExchange(ref min, newSample, sample);
        }
    }
}
