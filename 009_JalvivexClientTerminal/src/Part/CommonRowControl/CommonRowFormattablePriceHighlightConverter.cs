/*
 * Maps a FormattablePrice to a highlight category by the sign of its Price, with a missing price
 * counted as Zero.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    internal class CommonRowFormattablePriceHighlightConverter : ICommonRowPropertyHighlightConverter
    {
        public HighlightCategory Convert(object value)
        {
            // The cast throws if the cell value is not a FormattablePrice.
            var orderBookCellData = (FormattablePrice) value;

            if (!orderBookCellData.Price.HasValue)
                return HighlightCategory.Zero;

            if (orderBookCellData.Price.Value > 0)
                return HighlightCategory.Positive;
            
            if (orderBookCellData.Price.Value < 0)
                return HighlightCategory.Negative;
            
            return HighlightCategory.Zero;
        }
    }
}
