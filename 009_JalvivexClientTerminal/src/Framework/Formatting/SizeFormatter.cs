/*
 * Converts a share quantity into a display size according to a SizeSettings. Share units pass
 * through as integers. Lot units divide by the lot size and either keep the fraction, with up to
 * 15 optional decimal places, or floor it to whole lots. A missing size gives a null Size, and so
 * does lot mode with a missing or zero lot size. SizeSettings is an immutable holder set only
 * through its constructor.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Formatting {
    public struct FormattableSize {
        public double? Size { get; set; }
        public int OptionalDecimalPlaces { get; set; }
    }
    public class SizeFormatter {
        /// <summary>
        /// The number of optional decimal places allowed when fractional lots are shown.
        /// </summary>
        public const int FractionsOptionalDecimalPlaces = 15;

        private const int IntegersDecimalPlaces = 0;

        public static FormattableSize FormatSize(long? sizeInShares, SizeSettings sizeSettings) {
            if (!sizeInShares.HasValue) {
                return new FormattableSize {Size = null};
            }
            // In share mode the lot size is not consulted, so it may be null or zero.
            if (sizeSettings.Units == SizeUnits.Shares) {
                return new FormattableSize {Size = sizeInShares.Value, 
                    OptionalDecimalPlaces = IntegersDecimalPlaces};
            }
            // Math.Abs(x) < double.Epsilon holds only for a lot size of exactly zero, so this
            // guard prevents dividing by zero.
            if (!sizeSettings.LotSize.HasValue || Math.Abs(sizeSettings.LotSize.Value - 0d) < double.Epsilon) {
                return new FormattableSize {Size = null };
            }
            // long divided by double gives a double: 250 shares with lot 100 gives 2.5.
            var resultingSize = sizeInShares.Value / sizeSettings.LotSize.Value;
            if (sizeSettings.ShowFractionalLots) {
                return new FormattableSize {
                    Size = resultingSize, 
                    OptionalDecimalPlaces = FractionsOptionalDecimalPlaces
                };
            }
            // Floor rounds toward negative infinity: 2.5 becomes 2, and -2.5 becomes -3.
            return new FormattableSize {
                Size = Math.Floor(resultingSize),
                OptionalDecimalPlaces = IntegersDecimalPlaces
            };
        }
    }
    
    public class SizeSettings {
        private readonly SizeUnits units;
        private readonly double? lotSize;
        private readonly bool showFractionalLots;

        public SizeSettings(SizeUnits units, double? lotSize, bool showFractionalLots) {
            this.units = units;
            this.lotSize = lotSize;
            this.showFractionalLots = showFractionalLots;
        }
        public SizeUnits Units {
            get { return units; }
        }

        public double? LotSize {
            get { return lotSize; }
        }

        public bool ShowFractionalLots {
            get { return showFractionalLots; }
        }
    }
}
