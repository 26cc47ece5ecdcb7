/*
 * Stores a fixed-capacity window of price levels, spaced priceStep apart, in an array ordered from
 * highestPrice down, so a line's index is (highestPrice - price) / priceStep. SetExpectedBounds
 * keeps the window in line with the range the caller needs. It rebuilds every line when that range
 * reaches past the stored bounds; otherwise it clears the stored lines outside the range. Lookups
 * map a price to its index and return null outside the window.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public class OrderedQuotesList : IOrderedQuotesList
    {
        private readonly double priceStep;
        private readonly int capacity;
        private readonly QuoteLine[] lines;
        private double previousMiddleMark;
        /// <summary>
        /// The extreme start values force the constructor's SetExpectedBounds(0, 0, 0) to rebuild.
        /// The negative lowest price it computes is clamped to 0, so the window starts as free
        /// lines from 0 up to priceStep * (capacity - 1).
        /// </summary>
        private double highestPrice = double.MinValue;
        private double lowestPrice = double.MaxValue;
        /// <summary>
        /// Number of steps the middle price may drift before an oversized range forces the window
        /// to be recentered; for example, capacity 60 gives 10.
        /// </summary>
        private readonly int maxShift;

        public IEnumerable<QuoteLine> Lines => lines;

        public OrderedQuotesList(double priceStep, int capacity)
        {
            this.priceStep = priceStep;
            this.capacity = capacity;
            lines = new QuoteLine[capacity];
            maxShift = Convert.ToInt32(capacity / 6);
            SetExpectedBounds(0, 0, 0);
        }

        public void SetExpectedBounds(double minimalRequiredPrice, double maximalRequiredPrice, double middlePrice)
        {
            var areRequiredPricesBeyondStorageLimits = minimalRequiredPrice < lowestPrice ||
                                                             maximalRequiredPrice > highestPrice;
            if (areRequiredPricesBeyondStorageLimits)
            {
                ShiftAndInitializeLines(minimalRequiredPrice, maximalRequiredPrice, middlePrice);
            }
            else
            {
                CutOffPrevTopAndBottom(minimalRequiredPrice, maximalRequiredPrice);
            }
        }

        private void ShiftAndInitializeLines(double minimalRequiredPrice, double maximalRequiredPrice, double middlePrice)
        {
            // Counts the price levels in the required range, ends included: min 100, max 104 and
            // step 0.5 give 9.
            var rangeIsSmallerThanCapacity =
                                                       (maximalRequiredPrice - minimalRequiredPrice)/priceStep + 1;
            if (rangeIsSmallerThanCapacity > capacity)
            {
                // The range cannot fit in any case, so the existing window is kept, without
                // resetting its lines, until the middle moves more than maxShift steps from the
                // middle used at the last rebuild.
                if (Math.Abs(previousMiddleMark - middlePrice) / priceStep <= maxShift)
                    return;

                // Centers the window on the middle price: capacity 60, step 0.5 and middle 100
                // give lowest 85 and highest 114.5.
                lowestPrice = middlePrice - Convert.ToInt32(capacity/2)*priceStep;
            }
            else 
            {
                // Centers the required range in the window. For capacity 60 and range 9, (60 - 9)
                // / 2 = 25.5; Convert.ToInt32 rounds half to even, giving 26, so min 100 with step
                // 0.5 gives lowest 87 and highest 116.5.
                lowestPrice = minimalRequiredPrice - Convert.ToInt32((capacity - rangeIsSmallerThanCapacity)/2)*priceStep;
            }

            // The clamp to 0 happens before highestPrice is derived, so near zero the window is no
            // longer centered on the range.
            lowestPrice = lowestPrice < 0 ? 0 : AlignToStepPrice(lowestPrice);
            highestPrice = AlignToStepPrice(lowestPrice + priceStep*(capacity - 1));

            var price = highestPrice;
            // Every slot is replaced with a new free line, and earlier contents are dropped. Index
            // 0 holds the highest price.
            for (var i = 0; i < capacity; i++)
            {
                lines[i] = QuoteLine.ProduceFreeLine(AlignToStepPrice(price), priceStep);
                price -= priceStep;
            }

            previousMiddleMark = middlePrice;
        }

        /// <summary>
        /// Used when the required range already fits. Levels above the required maximum and below
        /// the required minimum are cleared; array positions stay the same.
        /// </summary>
        private void CutOffPrevTopAndBottom(double minimalRequiredPrice, double maximalRequiredPrice)
        {
            /* Top part cropping (with prices greater than maximumPrice) */
            foreach (var line in Between(highestPrice, maximalRequiredPrice))
            {
                if (line != null)
                    line.Clear();
            }

            /* Bottom part cropping (with prices lesser than minimumPrice) */
            foreach (var line in Between(minimalRequiredPrice, lowestPrice))
            {
                if (line != null)
                    line.Clear();
            }
        }

        /// <summary>
        /// Off-grid prices map to the nearest index, because IndexOfPrice rounds.
        /// </summary>
        public QuoteLine GetLineAt(double price)
        {
            if (price < lowestPrice || price > highestPrice)
                return null;

            var index = IndexOfPrice(price);
            return lines[index];
        }

        /// <summary>
        /// Iterator
        /// </summary>
        public IEnumerable<QuoteLine> Between(double fromHigherPrice, double toLowerPrice)
        {
            // Reversed arguments are swapped so iteration still runs from high to low; the
            // assertion only fires in debug builds.
            if (toLowerPrice > fromHigherPrice)
            {
                var tmp = toLowerPrice;
                toLowerPrice = fromHigherPrice;
                fromHigherPrice = tmp;
                System.Diagnostics.Debug.Assert(false,
                    string.Format("Price {0} is greater than {1} but expected to be lesser", toLowerPrice, fromHigherPrice));
            }

            // Both ends are exclusive. With highest 110 and step 1, Between(108, 104) yields the
            // indices 3 to 5, which are the prices 107, 106 and 105.
            var currentIndex = IndexOfPrice(fromHigherPrice) + 1;
            var maxIndex = IndexOfPrice(toLowerPrice);

            while (currentIndex < maxIndex)
            {
                // Indices outside the array yield null instead of stopping, so callers get one
                // item per step and must check for null.
                if (currentIndex < 0 || currentIndex > capacity - 1)
                {
                    yield return null;
                }
                else
                {
                    yield return lines[currentIndex];
                }

                currentIndex++;
            }
        }

        public bool TryGetLineAt(double priceLevel, out QuoteLine quoteLine)
        {
            quoteLine = GetLineAt(priceLevel);
            return quoteLine != null;
        }

        private long IndexOfPrice(double price)
        {
            // Convert.ToInt64 rounds to the nearest integer, which absorbs floating-point error:
            // highest 116.5, step 0.5 and price 100 give 33.
            return Convert.ToInt64((highestPrice - price) / priceStep);
        }

        private double AlignToStepPrice(double value)
        {
            // Snaps to the nearest multiple of priceStep, which keeps stored prices on the step
            // grid despite repeated subtraction.
            return Math.Round(value/priceStep)*priceStep;
        }
    }
}
