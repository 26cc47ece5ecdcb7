using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Themes.CommonControls
{
    /// <summary>
    ///     Provides overrides on the functions of DecimalUpDown to
    ///     accept both comma and point as decimal separator and
    ///     to trim trailing zeros from the displayed value.
    /// </summary>
    public class DecimalUpDownEx : DecimalUpDown
    {
        protected override decimal? ConvertTextToValue(string text)
        {
            // Both ',' and '.' are mapped to the culture's currency decimal separator before
            // parsing, so "1,5" and "1.5" give the same value.
            var sep = CultureInfo.NumberFormat.CurrencyDecimalSeparator;
            text = text.Replace(",", sep);
            text = text.Replace(".", sep);

            return base.ConvertTextToValue(text);
        }

        protected override string ConvertValueToText()
        {
            var res = base.ConvertValueToText();
            // Zeros are trimmed only after a separator, so "100" stays intact. "1.500" becomes
            // "1.5".
            if (res.Contains(".") || res.Contains(","))
            {
                res = res.TrimEnd(new[] { '0' });

                // Restores one zero so "2.000" shows as "2.0" rather than "2.".
                if (res.EndsWith(".") || res.EndsWith(","))
                    res += "0";
            }

            return res;
        }
    }
}
