/*
 * Holds two converters. BorrowStateToStringConverter turns a borrow state into display text.
 * StringCollectionConverter converts between a delimited string and a StringCollection, using the
 * first character of the culture's list separator, or a comma when no culture is given.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    [ValueConversion(typeof(BorrowState?), typeof(object))]
    public class BorrowStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A boxed value of any other type becomes null here.
            var state = value as BorrowState?;

            if (state.HasValue) {
                switch (state.Value) {
                    case BorrowState.ETB:
                        return Strings.T("ETB");
                    case BorrowState.HTB:
                        return Strings.T("HTB");
                }
            }

            // Null input, and any state other than ETB and HTB, ends up with the
            // UnknownExecutionInfo text.
            return Strings.T("UnknownExecutionInfo");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }

    public class StringCollectionConverter : TypeConverter
    {
        private const char DefaultSeparator = ',';

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return (destinationType == typeof(string)) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// A non-string input is handed to the base TypeConverter, which throws
        /// NotSupportedException. Only the whole text is trimmed, not each piece. With a comma
        /// separator, "a, b" yields "a" and " b", and "a,,b" yields three items, one of them empty.
        /// Whitespace-only text returns null, not an empty collection.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            var str = value as string;
            if (str == null) {
                return base.ConvertFrom(context, culture, value);
            }
            string text = str.Trim();
            if (text.Length == 0) {
                return null;
            }

            char separator = DefaultSeparator;
            if (culture != null) {
                // Only the first character counts. A culture whose list separator is ";" splits on
                // semicolons instead.
                separator = culture.TextInfo.ListSeparator[0];
            }

            string[] values = text.Split(new char[] { separator });
            var stringCollection = new StringCollection();
            foreach (string v in values) {
                stringCollection.Add(v);
            }
            return stringCollection;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType) {
            // A null value throws rather than producing an empty string.
            if (value == null) {
                throw new ArgumentNullException(nameof(value));
            }
            if (null == destinationType) {
                throw new ArgumentNullException(nameof(destinationType));
            }
     
            var collection = value as StringCollection;
            // Any input that is not a StringCollection, or any target other than string, goes to
            // the base converter.
            if ((collection == null) || !(destinationType == typeof(string))) {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            char separator = DefaultSeparator;
            if (culture != null) {
                separator = culture.TextInfo.ListSeparator[0];
            }
            var result = new System.Text.StringBuilder();
            int num = collection.Count;
            // Places a separator between items with none at either end, so "a" and "b" become
            // "a,b". An item that itself contains the separator splits into more items when parsed
            // back.
            for (int i = 0; i < num; i++) {
                if (i != 0) {
                    result.Append(separator);
                }
                result.Append(collection[i]);
            }
            return result.ToString();
        }
    }
}
