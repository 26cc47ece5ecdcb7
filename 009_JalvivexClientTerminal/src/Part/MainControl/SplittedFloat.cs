/*
 * Turns a number into a whole part and hundredths for display, capping the fraction at two digits
 * instead of rounding it into the whole part. Get(object) parses text and then defers to
 * Get(double).
 */
using Jalvivex.Common.Utils;
using System;
using NLog;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    /// <summary>
    /// Splits a number into a whole part and two decimal digits for display; the sign is carried
    /// by BeforePoint, or by AfterPoint when the whole part is zero (e.g. -0.5 gives 0 and -50).
    /// </summary>
    public class SplittedFloat
    {
        private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private long beforePoint;
        private long afterPoint;

        public long BeforePoint => beforePoint;

        public long AfterPoint => afterPoint;

        /// <summary>
        /// Example: 3.456 gives 3 and 46; 3.999 is capped to 3 and 99 rather than 4 and 0; -2.5
        /// gives -2 and 50.
        /// </summary>
        public static SplittedFloat Get(double num)
        {
            var beforePointAsDouble = Math.Truncate(num);
            // Clamped before the later cast so huge values stay within the range of long.
            if (beforePointAsDouble > long.MaxValue)
                beforePointAsDouble = long.MaxValue;
            if (beforePointAsDouble < long.MinValue)
                beforePointAsDouble = long.MinValue;

            var afterPointAsDouble = num - beforePointAsDouble;
            if (afterPointAsDouble >= 0.99)
                afterPointAsDouble = 0.99;
            else if (afterPointAsDouble <= -0.99)
                afterPointAsDouble = -0.99;
            else
                afterPointAsDouble = Math.Round(afterPointAsDouble, 2);

            afterPointAsDouble *= 100;

            var split = new SplittedFloat
            {
                beforePoint = Math.Sign(num) * Math.Abs((long)beforePointAsDouble),
                afterPoint = beforePointAsDouble == 0 ? (long)Math.Round(afterPointAsDouble) : Math.Abs((long)Math.Round(afterPointAsDouble))
            };

            // Catches rounding after the multiplication that pushes the value past 99; in that
            // case it logs and stores 99.
            if (split.afterPoint > 99)
            {
                logger.Error("{0} is parsed as {1}.{2} but decimal part can't contain more than 2 digits", num, split.beforePoint, split.afterPoint);
                split = new SplittedFloat
                {
                    beforePoint = split.beforePoint,
                    afterPoint = 99
                };
            }
            return split;
        }

        /// <summary>
        /// Parses ToString with the current culture; null or unparsable input returns null.
        /// </summary>
        public static SplittedFloat Get(object value)
        {
            if (value == null)
            {
                return null;
            }

            double numAsDouble;
            if (double.TryParse(value.ToString(), out numAsDouble))
            {
                return Get(numAsDouble);
            }

            return null;
        }
    }
}
