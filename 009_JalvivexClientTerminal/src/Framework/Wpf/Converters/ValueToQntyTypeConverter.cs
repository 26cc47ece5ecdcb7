/*
 * Classifies a bound value by its sign as a Negative, Positive or Zero QntyType; converting back
 * always throws.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class ValueToQntyTypeConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Doubles are compared directly, so NaN fails both comparisons and yields Zero; an int
            // widens to decimal without loss.
            if (value is double)
            {
                return this.GetQntyTypeForDouble((double)value);
            }

            if (value is int)
            {
                return this.GetQntyTypeForDecimal((int)value);
            }

            // Any other value goes through Convert.ToDecimal with the current culture: null
            // becomes 0 and so Zero, while a value that cannot be converted throws.
            return this.GetQntyTypeForDecimal(System.Convert.ToDecimal(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Can not convert back");
        }

        #endregion

        private QntyType GetQntyTypeForDecimal(decimal number)
        {
            if (number < 0)
            {
                return QntyType.Negative;
            }

            if (number > 0)
            {
                return QntyType.Positive;
            }

            return QntyType.Zero;
        }

        private QntyType GetQntyTypeForDouble(double number)
        {
            if (number < 0)
            {
                return QntyType.Negative;
            }

            if (number > 0)
            {
                return QntyType.Positive;
            }

            return QntyType.Zero;
        }
    }
}
