/*
 * Maps an OrderType to a short translated label for display in a one-way binding.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Jalvivex.ClientTerminal.Framework;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;

    public class OrderTypeShortNameConverter : IValueConverter
    {
        #region IValueConverter Members

        // ReSharper disable once SpecifyACultureInStringConversionExplicitly
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not an OrderType, null included, yields an empty string.
            if (value is OrderType)
            {
                var val = (OrderType) value;

                switch (val)
                {
                    case OrderType.Market:
                        // Each label is passed through Strings.T before it is returned.
                        return Strings.T("Mkt");

                    case OrderType.Limit:
                        return Strings.T("Lmt");

                    case OrderType.Stop:
                        return Strings.T("Stop");

                    default:
                        // An OrderType member other than Market, Limit or Stop throws instead of
                        // producing a label.
                        throw new ArgumentException(string.Format("Order type is not supported by converter: {0}", val));
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always throws, so this converter supports only one-way bindings.
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
