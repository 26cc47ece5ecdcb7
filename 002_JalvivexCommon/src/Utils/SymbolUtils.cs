/*
 * Helpers for full symbols written as inner name, '~', market prefix (for example "AAPL~US"). They
 * split a symbol into its inner name and its market, and build one back from a market. They also
 * make the RTS-style quarterly contract suffix for the VIRTUAL market, and convert between plain
 * symbols and the margin form "M_X/M_USDT". Malformed input is usually logged and returns 0, the
 * empty string or the input itself, rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Common.Utils
{
    public static class SymbolUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The separator splits a full symbol into exactly two parts: the inner name first, the
        /// market prefix second.
        /// </summary>
        public const char SymbolSeparator = '~';

        /// <summary>
        /// The list holds only USMARKET, so IsUsBasedMarket is true for that market alone.
        /// </summary>
        public static readonly IEnumerable<MajorMarkets> UsBasedMarkets = new[] { MajorMarkets.USMARKET };

        public static bool IsUsBasedMarket(this MajorMarkets majorMarkets)
        {
            return UsBasedMarkets.Contains(majorMarkets);
        }

        public static MajorMarkets GetMarket(this string fullSymbol)
        {
            // 0 means no market: it is returned for null or empty input, for input with no
            // separator or more than one, and for an unknown prefix.
            if (string.IsNullOrEmpty(fullSymbol))
                return 0;

            var parts = fullSymbol.Split(SymbolSeparator);
            if (parts.Length > 2)
            {
                return 0;
            }

            if (parts.Length < 2)
            {
                return 0;
            }

            // For example, "AAPL~us" splits into ["AAPL","us"], and the prefix maps
            // case-insensitively to USMARKET.
            return GetMarketByPrefix(fullSymbol, parts[1]);
        }

        public static string GetInnerSymbol(this string fullSymbol)
        {
            if (string.IsNullOrEmpty(fullSymbol))
            {
                logger.Error("symbol is null or empty");
                return string.Empty;
            }

            // "A~B~C" is logged and returned whole, and "AAPL" with no separator is returned as
            // is. Only "AAPL~US" is reduced, here to "AAPL".
            var parts = fullSymbol.Split(SymbolSeparator);
            if (parts.Length > 2)
            {
                logger.Error("Too many separators in symbol name {0}", fullSymbol);
                return fullSymbol;
            }

            if (parts.Length < 2)
            {
                // we think that at this point we have already inner symbol only without prefix
                return fullSymbol;
            }

            return parts[0];
        }

        /// <summary>
        /// Unlike GetInnerSymbol, this succeeds only when there is exactly one separator, and in
        /// every other case it leaves innerSymbol null.
        /// </summary>
        public static bool TryGetInnerSymbol(string fullSymbol, out string innerSymbol)
        {
            innerSymbol = null;
            if (string.IsNullOrEmpty(fullSymbol))
            {
                logger.Error("symbol is null or empty");
                return false;
            }

            var parts = fullSymbol.Split(SymbolSeparator);
            if (parts.Length > 2)
            {
                logger.Debug("Too many separators in symbol name {0}", fullSymbol);
                return false;
            }

            if (parts.Length < 2)
            {
                logger.Debug("No separators found in symbol name {0}", fullSymbol);
                return false;
            }

            innerSymbol = parts[0];
            return true;

        }

        private static MajorMarkets GetMarketByPrefix(string fullSymbol, string prefix)
        {
            // ToUpper makes the match case-insensitive. An unrecognized prefix is logged and gives
            // market 0.
            switch (prefix.ToUpper())
            {
                case "US":
                    return MajorMarkets.USMARKET;
                case "VIRTUAL":
                    return MajorMarkets.VIRTUAL;
                case "UTEX":
                    return MajorMarkets.UTEX;
                case "UTEXUSDT":
                    return MajorMarkets.UTEXUSDT;
                case "USUSDT":
                    return MajorMarkets.USUSDT;
                case "USMID":
                    return MajorMarkets.USMID;
                default:
                    logger.Error("Unknown prefix {0} in symbol {1}", prefix, fullSymbol);
                    return 0;
            }
        }

        /// <summary>
        /// This is the inverse of GetPrefixByMarket. Market 0 gives "Unknown" with an error log,
        /// and any other unlisted value throws NotImplementedException.
        /// </summary>
        public static string GetPrefixByMarket(MajorMarkets markets)
        {
            switch (markets)
            {
                case MajorMarkets.USMARKET:
                    return "US";
                case MajorMarkets.VIRTUAL:
                    return "VIRTUAL";
                case MajorMarkets.UTEX:
                    return "UTEX";
                case MajorMarkets.UTEXUSDT:
                    return "UTEXUSDT";
                case MajorMarkets.USUSDT:
                    return "USUSDT";
                case MajorMarkets.USMID:
                    return "USMID";
                case 0:
                    logger.Error("Unknown market");
                    return "Unknown";
                default:
                    throw new NotImplementedException(string.Format("Unknown market {0}", markets));
            }
        }

        public static string GetRollingContractSuffix(DateTime time, MajorMarkets market)
        {
            if (market == MajorMarkets.VIRTUAL)
                return GetRtsRollingContractSuffix(time);

            return "";
        }

        private static string GetRtsRollingContractSuffix(DateTime time)
        {
            // Rounds the month down to a multiple of 3 (January and February give 0). If that
            // changed the month, or the day is past the 10th, the quarter moves forward. For
            // example, 5 Feb gives 0, then 3, so "3.yy". 5 Mar stays "3.yy". 15 Mar gives "6.yy".
            // 15 Dec gives 15, which wraps to "3" of the next year.
            var m = time.Month / 3 * 3;
            bool add = m != time.Month;
            if (time.Day > 10 || add)
            {
                m += 3;
                if (m > 12)
                {
                    time = time.AddYears(1);
                    m = 3;
                }
            }
            // {1:yy} formats the two-digit year of the adjusted time, so the suffix looks like
            // "6.24".
            return string.Format("{0}.{1:yy}", m, time);
        }

        public static string BuildSymbol(MajorMarkets market, string internalName)
        {
            // A name that already contains '~' is returned unchanged, and the market argument is
            // then ignored. Otherwise, for example, USMARKET and "AAPL" give "AAPL~US".
            if (internalName.IndexOf(SymbolSeparator) >= 0)
                return internalName;

            return internalName + SymbolSeparator + GetPrefixByMarket(market);
        }

        /// <summary>
        /// Removes characters specified in path as invalid
        /// </summary>
        public static string CleanSymbolForNonUsMarket(string symbol)
        {
            // Each character that is invalid in a file name is removed, so "A/B" becomes "AB"
            // wherever '/' is invalid.
            return System.IO.Path.GetInvalidFileNameChars().Aggregate(symbol, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        public static string CleanSymbolForUsMarket(string symbol)
        {
            // Here each invalid file-name character becomes '_' instead, so "A/B" becomes "A_B"
            // wherever '/' is invalid.
            return System.IO.Path.GetInvalidFileNameChars().Aggregate(symbol, (current, c) => current.Replace(c.ToString(), @"_"));
        }

        public static string MakeSymbolValidToUsMarket(string symbol)
        {
            // For example, "M_BTC/M_USDT~UTEX" gives "BTC", which becomes "BTC~US".
            return BuildSymbol(MajorMarkets.USMARKET, LeaveOnlyTargetCurrencyWithoutPrefixes(symbol));
        }


        public static string LeaveOnlyTargetCurrencyWithoutPrefixes(string symbol)
        {
            // Every "M_" is removed, and then the text from the last '/' onward is cut off. For
            // example, "M_BTC/M_USDT~UTEX" becomes "M_BTC/M_USDT", then "BTC/USDT", then "BTC". A
            // '/' at the first or last position leaves the string as is.
            var result = GetInnerSymbol(symbol).Replace("M_", "");
            var separatorIndex = result.LastIndexOf("/", StringComparison.Ordinal);
            return separatorIndex > 0 && separatorIndex < result.Length - 1 ? result.Substring(0, separatorIndex) : result;
        }

        public static bool IsUsMarketMimic(MajorMarkets market)
        {
            // These two markets are the ones that mirror US symbols in the margin USDT format.
            return market == MajorMarkets.USUSDT || market == MajorMarkets.USMID;
        }

        public static string MakeSymbolValidFromUsToTargetMarket(string symbol, MajorMarkets market)
        {
            // For example, "BTC~US" with USUSDT gives "M_BTC/M_USDT~USUSDT". A symbol without a
            // separator uses its whole text as the inner name.
            var innerSymbol = MakeInnerSymbolValidToMarginUsdtRelatedFormat(GetInnerSymbol(symbol));
            return BuildSymbol(market, innerSymbol);
        }

        public static string MakeInnerSymbolValidToMarginUsdtRelatedFormat(string symbol)
        {
            return "M_" + symbol + "/M_USDT";
        }
    }
}
