/*
 * Renders a UTC timestamp as a short age string by subtracting it from the current UTC time. The
 * age is checked against an ordered list of thresholds, each paired with a TimeSpan format, and
 * the first threshold the age falls below picks the format. An age at or beyond every threshold
 * falls back to the day and month of the timestamp itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeUtcToRelativeTimeStringConverter : IValueConverter
    {
        private const string NowFormat = @"\n\o\w";
        private const string SecondsFormat = @"s\s";
        private const string MinutesFormat = @"m\m";
        private const string HoursFormat = @"h\h";
        private const string ShortDateFormat = @"d MMM";

        private class SpanFormatList : List<KeyValuePair<TimeSpan, string>>
        {
            public void Add(TimeSpan span, string format)
            {
                Add(new KeyValuePair<TimeSpan, string>(span, format));
            }
        }

        private static readonly TimeSpan nowSpan = new TimeSpan(seconds: 6, minutes: 0, hours: 0);
        private static readonly TimeSpan secondsSpan = new TimeSpan(seconds: 0, minutes: 1, hours: 0);
        private static readonly TimeSpan minutesSpan = new TimeSpan(seconds: 0, minutes: 0, hours: 1);
        private static readonly TimeSpan hoursSpan = new TimeSpan(seconds: 0, minutes: 0, hours: 24);

        /// <summary>
        /// Keys must rise, since the first key above the age wins: 90 seconds skips 6 s and 1 min,
        /// matches 1 h and prints "1m", while a future timestamp gives a negative age and prints
        /// now.
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<TimeSpan, string>> timeSpanToFormat =
            new SpanFormatList { { nowSpan, NowFormat }, { secondsSpan, SecondsFormat }, { minutesSpan, MinutesFormat }, { hoursSpan, HoursFormat } };

        /// <summary>
        /// FirstOrDefault yields null once the age reaches 24 hours, which tells the caller to show
        /// the date instead.
        /// </summary>
        private static string FormatTimeSpan(TimeSpan value, CultureInfo culture)
        {
            return
                timeSpanToFormat
                .Where(spanAndFormat => value < spanAndFormat.Key)
                .Select(spanAndFormat => value.ToString(spanAndFormat.Value, culture))
                .FirstOrDefault();
        }

        private static string FormatTimeSpanAndDate(TimeSpan span, DateTime date, CultureInfo culture)
        {
            return FormatTimeSpan(span, culture) ?? date.ToString(ShortDateFormat, culture);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(string))
                throw new InvalidOperationException(string.Format(culture, "Target type {0} is not supported.", targetType));
            // The cast throws if the bound value is not a DateTime, and the value's Kind is not
            // checked before treating it as UTC.
            var utcTime = (DateTime)value;
            return FormatTimeSpanAndDate(DateTime.UtcNow - utcTime, utcTime, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
