/*
 * Converts a bound list of events into one comma-separated string of their user-friendly names for
 * display. Conversion back is not supported.
 */
namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

    public class EventListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // A null value throws instead of producing an empty string.
                throw new ArgumentNullException(nameof(value));
            }

            var eventItems = value as IList<IEvent>;
            // The value must implement IList<IEvent>. A plain enumerable or a list of another
            // element type is rejected.
            if (eventItems == null)
            {
                throw new InvalidOperationException($"This converter works only with list of events");
            }

            // Events named A and B give "A, B", and an empty list gives an empty string.
            return string.Join(", ", eventItems.Select(item => item.UserFriendlyName));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
