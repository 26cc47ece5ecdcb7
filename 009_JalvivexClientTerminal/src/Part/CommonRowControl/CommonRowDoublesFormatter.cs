/*
 * Formats a double with an optional format string in the invariant culture, and maps its sign to
 * Positive, Negative or Zero.
 */
using System.Globalization;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public class CommonRowDoublesFormatter : ICommonRowPropertyValueConverter, ICommonRowPropertyHighlightConverter
    {
        public object Convert(object value, object parameter)
        {
            var val = (double) value;
            var format = (string) parameter;

            return format == null ? val.ToString(CultureInfo.InvariantCulture) : val.ToString(format, CultureInfo.InvariantCulture);
        }

        public HighlightCategory Convert(object value)
        {
            var doubleValue = (double) value;

            // NaN is neither above nor below zero, so it falls through to Zero, as does negative
            // zero.
            if (doubleValue > 0)
                return HighlightCategory.Positive;
            if (doubleValue < 0)
                return HighlightCategory.Negative;
            return HighlightCategory.Zero;
        }
    }
}
