/*
 * Lets a binding show a HotkeyBindingEnabledState as a bool and write it back: Convert yields true
 * only for Enabled, and ConvertBack maps true to Enabled and false to Disabled.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Hotkeys;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    [ValueConversion(typeof(bool), typeof(HotkeyBindingEnabledState))]
    public class BoolToEnabledHotkeyConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input that is not a boxed bool, null included, throws rather than defaulting to
            // Disabled.
            if (!(value is bool))
                throw new InvalidOperationException("value should of bool type");

            return (bool)value ? HotkeyBindingEnabledState.Enabled : HotkeyBindingEnabledState.Disabled;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is HotkeyBindingEnabledState))
                throw new InvalidOperationException("value should of HotkeyBindingEnabledState type");

            return (HotkeyBindingEnabledState)value == HotkeyBindingEnabledState.Enabled;
        }
    }
}
