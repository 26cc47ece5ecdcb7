/*
 * Formats a map from currency to amount as one signed sum, such as "10.50 X - 3.00 Y". It also
 * sorts the map into a highlight category: Positive only when every amount is above zero, Negative
 * when none is positive and at least one is negative, and Zero otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public class CommonRowCurrencyDictionaryFormatter : ICommonRowPropertyValueConverter, ICommonRowPropertyHighlightConverter
    {
        public object Convert(object value, object parameter)
        {
            // Iterates over a copy of the passed dictionary. The output follows the dictionary's
            // enumeration order.
            var data = new Dictionary<Currencies, double>((Dictionary<Currencies, double>) value);
            var format = (string) parameter;

            var sb = new StringBuilder();

            foreach (var kv in data)
            {
                var profit = kv.Value;
                var currency = kv.Key;

                // The first entry keeps its own sign, and later ones are joined with " + " or " -
                // " and their absolute value. With format "F2", -3 then 10.5 gives "-3.00 X +
                // 10.50 Y".
                if (sb.Length > 0)
                    sb.Append(profit < 0 ? string.Format(" - {0} {1}", Format(format, Math.Abs(profit)), currency) : string.Format(" + {0} {1}", Format(format, Math.Abs(profit)), currency));
                else
                    sb.Append(string.Format("{0} {1}", Format(format, profit), currency));
            }

            return sb.ToString();
        }

        public HighlightCategory Convert(object value)
        {
            var data = (Dictionary<Currencies, double>) value;

            if (data.Count == 0)
                return HighlightCategory.Zero;

            var positives = 0;
            var negatives = 0;

            foreach (var kv in data)
            {
                if (kv.Value > 0) positives++;
                if (kv.Value < 0) negatives++;
            }

            // An empty map returned earlier, so this cannot match on zero entries. A map like {5,
            // 0} has 1 positive out of 2 and falls through to Zero.
            if (positives == data.Count)
                return HighlightCategory.Positive;

            if (positives == 0 && negatives > 0)
                return HighlightCategory.Negative;

            return HighlightCategory.Zero;
        }

        private static string Format(string format, double data)
        {
            // A null format gives the default invariant-culture text, so "." is always the decimal
            // separator.
            return format == null ? data.ToString(CultureInfo.InvariantCulture) : data.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
