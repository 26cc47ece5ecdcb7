/*
 * Converts between a nullable TimeSpan and display text in both directions, and null maps to null
 * either way. Text is parsed by a regular expression into days, hours, minutes, seconds and
 * milliseconds.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.Common.Utils;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    [ValueConversion(typeof(TimeSpan?), typeof(string))]
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = (TimeSpan?) value;
            if (ts == null || ts == null)
            {
                return null;
            }
            // Days are unpadded and followed by a literal d. For example, 1 day 2 h 3 min 4 s
            // gives 1d 02:03:04, and adding 250 ms gives 1d 02:03:04.250.
            var format = "d\\d\\ hh\\:mm\\:ss";
            if (ts.Value.Milliseconds != 0)
            {
                format += "\\.fff";
            }
            return ts.Value.ToString(format);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = (string) value;
            if (string.IsNullOrWhiteSpace(str))
            {
                return null;
            }
            // The days and milliseconds parts are optional and the pattern is not anchored, so it
            // matches the first h:m:s run found anywhere in the text.
            var regex = new Regex(@"((?<days>\d+)d\s*)?(?<hours>\d+):(?<minutes>\d+):(?<seconds>\d+)(\.(?<milliseconds>\d+))?");
            var match = regex.Match(str);
            var groups = match.Groups;
            var ts = new TimeSpan(RegexUtils.ParseIntValueFromGroup(groups, "days"),
                                  RegexUtils.ParseIntValueFromGroup(groups, "hours"),
                                  RegexUtils.ParseIntValueFromGroup(groups, "minutes"),
                                  RegexUtils.ParseIntValueFromGroup(groups, "seconds"),
                                  RegexUtils.ParseIntValueFromGroup(groups, "milliseconds"));
            return ts;
        }
    }
}
