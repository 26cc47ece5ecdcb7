/*
 * A multi-binding converter that returns Visible only when the bindings supply a MajorMarkets and
 * a SizeUnits in that order, the unit is Lots, and the market reports IsLotSizeConvertable. Every
 * other case gives Collapsed. A parameter of "true" swaps the two results.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    public class FractionalLotsVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            bool inverse;
            // A null or unparsable parameter leaves inverse false. Parsing ignores case, so "True"
            // also inverts.
            Boolean.TryParse(parameter as string, out inverse);
            // A wrong count, a wrong type or an order swap falls into the same result as the
            // not-convertible case.
            if (values == null || values.Length != 2 || !(values[0] is MajorMarkets) || !(values[1] is SizeUnits)) {
                return inverse
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            MajorMarkets mm = (MajorMarkets)values[0];
            if (((SizeUnits)values[1] == SizeUnits.Lots) && (mm.IsLotSizeConvertable())) {
                return inverse
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }

            return inverse
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Throws, so the converter works one way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
