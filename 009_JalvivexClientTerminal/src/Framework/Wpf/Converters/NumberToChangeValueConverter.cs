/*
 * Maps the sign of a bound number to a ChangeValue for one-way bindings; ConvertBack always throws
 * NotSupportedException.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Jalvivex.ClientTerminal.Part.CommonRowControl;

    [ValueConversion(typeof(double), typeof(ChangeValue))]
    public class NumberToChangeValueConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            try
            {
                // The binding culture is used, so the string "1,5" becomes 1.5 under a
                // comma-decimal culture; any failure becomes an InvalidOperationException whose
                // message ends with the original exception's text.
                number = System.Convert.ToDouble(value, culture);
            }
            catch (Exception e)
            {
                string message = string.Format("Value should be double. value = {0}, culture ={1} ", value, culture.Name);
                throw new InvalidOperationException(message + e);
            }

            if (number > 0)
            {
                return ChangeValue.PositiveChange;
            }

            if (number < 0)
            {
                return ChangeValue.NegativeChange;
            }

            // Zero, null (converted to 0) and NaN (which fails both comparisons) all map to
            // ZeroChange.
            return ChangeValue.ZeroChange;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
