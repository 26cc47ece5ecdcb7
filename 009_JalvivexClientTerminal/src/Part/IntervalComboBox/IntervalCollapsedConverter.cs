/*
 * Multi-binding converter that shows an interval label in full or shortened, chosen by a collapsed
 * flag; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.IntervalComboBox
{
    class IntervalCollapsedConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be the label string, otherwise null is returned; a non-bool values[1]
            // counts as not collapsed.
            if (!(values[0] is string))
                return null;

            string origin = (string)values[0];

            bool isCollapsed = false;
            if (values[1] is bool)
                isCollapsed = (bool)values[1];


            if (isCollapsed == false)
                return origin;

            return CollapseString(origin);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps the first word plus the first letter of the second, e.g. "15 minutes" gives "15m";
        /// a single word keeps only its first character, so "Daily" gives "D".
        /// </summary>
        private string CollapseString(string origin)
        {
            string[] split = origin.Split(' ');

            if (split.Length == 0)
                return origin;

            if (split.Length == 1)
                return origin.Substring(0, 1);

            return split[0] + split[1].Substring(0, 1);
        }
    }
}
