/*
 * Converts between the Currencies enum and currency code strings. RUR is written as "RUB", and
 * "RUB" is read back as RUR.
 */
using System;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Utils
{
    public static class CurrenciesUtils
    {
        /// <summary>
        /// This token is skipped during parsing, so "DEMO_USD" and "USD_DEMO" both parse as USD.
        /// </summary>
        private const string Demoflag = "DEMO";

        public static string CurrencyAsString(Currencies currency)
        {
            if (currency == Currencies.RUR)
                return "RUB";
            return currency.ToString();
        }

        public static Currencies ParseCurrency(string currencyString)
        {
            // Splits on underscores, drops empty parts and takes the first part that is not DEMO.
            // Null input or "DEMO" alone yields null here and so reaches the exception below.
            var firstOrDefault =
                currencyString?.Split(new[] {'_'}, StringSplitOptions.RemoveEmptyEntries)
                    .FirstOrDefault(v => v != Demoflag);
            if (String.IsNullOrWhiteSpace(firstOrDefault))
                throw new ArgumentOutOfRangeException(nameof(currencyString), "Currency empty or null");
            switch (firstOrDefault)
            {
                case "RUB":
                    return Currencies.RUR;
                case "USD":
                    return Currencies.USD;
                case "USDT":
                    return Currencies.USDT;
                default:
                    // Only RUB, USD and USDT are accepted; any other code throws.
                    throw new ArgumentOutOfRangeException(nameof(currencyString), "Unknown currency " + currencyString);
            }
        }
    }
}
