/*
 * Builds one numeric format string at construction from the instrument's price increment decimals,
 * lot size and market. It then wraps prices into FormattablePrice values that carry that format.
 * When lot pricing is on, the decimal count is lowered by the whole part of log10 of the lot size,
 * because multiplying by the lot moves the decimal point right. The one-argument Format multiplies
 * a share price by the lot size itself, while the two-argument overload only picks between a share
 * price and a lot price that are already computed. A missing or NaN price gives a FormattablePrice
 * with null Price and no format.
 */
using System;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Framework.Formatting {
    public class PriceFormatter {
        private readonly bool showLotPrice;
        private readonly double lotSize;
        private readonly string priceFormat;

        public PriceFormatter(int priceIncrementDecimals, bool showLotPrice, double lotSize, MajorMarkets market) {
            this.showLotPrice = showLotPrice;
            this.lotSize = lotSize;
            // The decimal count is fixed here, so a change of lot size or decimals needs a new
            // instance.
            int priceDecimalDigitsCount = CalculatePriceDecimalDigitsCount(priceIncrementDecimals, showLotPrice, lotSize);
            this.priceFormat = GetFormat(priceDecimalDigitsCount, priceIncrementDecimals, market);
        }

        private static int CalculatePriceDecimalDigitsCount(int priceIncrementDecimals, bool showLotPrice, double lotSize) {
            int priceDecimalDigitsCount = priceIncrementDecimals;
            if (showLotPrice && lotSize > 0) {
                // The cast truncates toward zero: lot 100 gives 2, so 4 increment decimals become
                // 2; lot 1 or 0.5 gives 0 and leaves the count as it is.
                int lotSizeDecimalDigitsCount = (int) Math.Log10(lotSize);
                priceDecimalDigitsCount -= lotSizeDecimalDigitsCount;
            }
            return priceDecimalDigitsCount;
        }

        /// <summary>
        /// UTEX always shows 2 to 4 decimals. For other markets, a negative digit count (lot size
        /// larger than the increment precision) falls back to the raw increment decimals.
        /// </summary>
        private static string GetFormat(int decimalDigits, int priceIncrementDecimals, MajorMarkets market) {
            if (market == MajorMarkets.UTEX) {
                // UTEX ignores the exact digit count: 0 gives "0.00", and any other value, even
                // negative, gives "0.00##".
                if (decimalDigits == 0) {
                    return "0.00";
                }
                return "0.00##";
            }
            if (decimalDigits == 0) {
                return "0";
            }
            if (decimalDigits > 0) {
                // For example, 3 digits gives "0.000".
                return "0." + new string('0', decimalDigits);
            }
            // For example, increment decimals 2 with lot 1000 gives -1 digits, so this returns
            // "0.00".
            return "0." + new string('0', priceIncrementDecimals);
        }

        /// <summary>
        /// Format price without lot size conversion
        /// </summary>
        public FormattablePrice Format(double? priceOfShare) {
            // double.Equals treats NaN as equal to NaN, so this catches NaN, which == would not.
            if (!priceOfShare.HasValue || priceOfShare.Value.Equals(double.NaN)) {
                return new FormattablePrice {Price = null};
            }
            double shareOrLotPrice = priceOfShare.Value;
            // In lot mode the lot price is derived here, unlike the two-argument overload, which
            // takes it ready-made.
            if (showLotPrice) {
                shareOrLotPrice *= lotSize;
            }
            return new FormattablePrice {Price = shareOrLotPrice, Format = priceFormat};
        }
        
        /// <summary>
        /// Formatting with lot size conversion
        /// </summary>
        public FormattablePrice Format(double priceOfShare, double priceOfLot) {
            // No multiplication happens here; the caller must supply both prices already computed.
            if (showLotPrice) {
                return FormatPrice(priceOfLot);
            }
            return FormatPrice(priceOfShare);
        }

        private FormattablePrice FormatPrice(double price) {
            // Unlike the nullable overload, a NaN price gets no format and no lot conversion.
            if (!price.Equals(double.NaN)) {
                return new FormattablePrice {Price = price, Format = priceFormat};
            }
            return new FormattablePrice {Price = null};
        }
    }
}
