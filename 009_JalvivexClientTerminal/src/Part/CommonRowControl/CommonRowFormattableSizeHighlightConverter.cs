/*
 * Maps a FormattableSize to a highlight category by the sign of its Size, with a missing size
 * counted as Zero.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    internal class CommonRowFormattableSizeHighlightConverter : ICommonRowPropertyHighlightConverter
    {
        public HighlightCategory Convert(object value)
        {
            // The cast throws if the cell value is not a FormattableSize.
            var orderBookCellData = (FormattableSize) value;

            if (!orderBookCellData.Size.HasValue)
                return HighlightCategory.Zero;

            if (orderBookCellData.Size.Value > 0)
                return HighlightCategory.Positive;
            
            if (orderBookCellData.Size.Value < 0)
                return HighlightCategory.Negative;
            
            return HighlightCategory.Zero;
        }
    }
}
