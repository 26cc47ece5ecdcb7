/*
 * Formats a decimal with an optional format string in the invariant culture, and maps its sign to
 * Positive, Negative or Zero.
 */
using System.Globalization;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public class CommonRowDecimalsFormatter : ICommonRowPropertyValueConverter, ICommonRowPropertyHighlightConverter
    {
        public object Convert(object value, object parameter)
        {
            var val = (decimal) value;
            var format = (string) parameter;
          
            // With no format, 1.50m prints as "1.50", because decimal keeps its scale; with "F1"
            // it prints as "1.5".
            return format == null ? val.ToString(CultureInfo.InvariantCulture) : val.ToString(format, CultureInfo.InvariantCulture);
        }

        public HighlightCategory Convert(object value)
        {
            var decimalValue = (decimal) value;

            // Compares against decimal.Zero, so 0.00m counts as Zero.
            if (decimalValue > decimal.Zero)
                return HighlightCategory.Positive;
            if (decimalValue < decimal.Zero)
                return HighlightCategory.Negative;
            
            return HighlightCategory.Zero;
        }
    }
}
