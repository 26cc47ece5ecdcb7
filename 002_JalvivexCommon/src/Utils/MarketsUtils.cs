/*
 * Central lookup tables and conversions for the market enums. The static constructor builds, once,
 * the set of active major markets, the trading markets that belong to them, and the highest
 * major-market value used to size arrays. The rest is pure mapping between MajorMarkets,
 * TradingMarkets, currencies, statements-market strings and BackofficeMarket values. Unmapped
 * inputs in the conversions are logged at trace level with the caller's member name, then come
 * back as Unknown, an empty string or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils.Extensions;
using NLog;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Utils
{
    public static class MarketsUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Every MajorMarkets value except Unknown; filled once by the static constructor and only
        /// read afterwards.
        /// </summary>
        private static readonly HashSet<MajorMarkets> activeMarkets;
        /// <summary>
        /// Trading markets of any mode whose ToMajorMarket result is in activeMarkets.
        /// </summary>
        private static readonly TradingMarkets[] activeTradingMarkets;
        /// <summary>
        /// Largest numeric MajorMarkets value, used so that ProduceMarketIndexedArray can index by
        /// market cast to int.
        /// </summary>
        private static readonly int enumMaxValue;

        /// <summary>
        /// Order matters: activeTradingMarkets filters against activeMarkets, so the set must be
        /// built first.
        /// </summary>
        static MarketsUtils()
        {
            activeMarkets = new HashSet<MajorMarkets>(
                Enum.GetValues(typeof(MajorMarkets)).Cast<MajorMarkets>().Where(
                    m =>
                    {
                        // Excluding a major market only needs another entry in this array;
                        // activeTradingMarkets then drops its trading markets too.
                        var inactiveMarkets = new[] {MajorMarkets.Unknown};
                        return !inactiveMarkets.Contains(m);
                    }));

            activeTradingMarkets = Enum.GetValues(typeof(TradingMarkets)).Cast<TradingMarkets>().Where(m => activeMarkets.Contains(m.ToMajorMarket())).ToArray();

            // Cast<int> unboxes each enum value, which works only while MajorMarkets has int as
            // its underlying type.
            enumMaxValue = Enum.GetValues(typeof(MajorMarkets)).Cast<int>().Max();
        }

        /// <summary>
        /// Field initializers run before the static constructor body, so this set exists before any
        /// method can use it.
        /// </summary>
        private static readonly HashSet<MajorMarkets> lotSizeConvertableMarkets = new HashSet<MajorMarkets> { MajorMarkets.UTEX, MajorMarkets.UTEXUSDT };
        public static IEnumerable<MajorMarkets> LotSizeConvertableMarkets => lotSizeConvertableMarkets;

        /// <summary>
        /// True only for the two markets listed in lotSizeConvertableMarkets.
        /// </summary>
        public static bool IsLotSizeConvertable(this MajorMarkets market)
        {
            return lotSizeConvertableMarkets.Contains(market);
        }

        public static IEnumerable<MajorMarkets> ActiveMarkets => activeMarkets;

        public static IEnumerable<TradingMarkets> ActiveTradingMarkets => activeTradingMarkets;

        public static bool IsActiveMarket(MajorMarkets market)
        {
            return activeMarkets.Contains(market);
        }

        /// <summary>
        /// Yields one trading market per active major market, mapped through ToTradingMarket for
        /// the given mode. The query is lazy and runs again on each enumeration. Unlike
        /// ActiveTradingMarkets, it never mixes modes.
        /// </summary>
        public static IEnumerable<TradingMarkets> GetActiveTradingMarkets(TradingMode mode)
        {
            return ActiveMarkets.Select(m => m.ToTradingMarket(mode));
        }

        public static IEnumerable<TradingMarkets> GetRealTradingMarkets()
        {
            return GetActiveTradingMarkets(TradingMode.RealMoney);
        }

        public static IEnumerable<TradingMarkets> GetDemoTradingMarkets()
        {
            return GetActiveTradingMarkets(TradingMode.Simulation);
        }

        /// <summary>
        /// Case-insensitive, so "utexusdt" gives UTEXUSDT. Null or unmatched text gives Unknown
        /// instead of throwing. Enum.TryParse also accepts numeric strings.
        /// </summary>
        public static MajorMarkets ParseMajorMarket(string marketName)
        {
            if (Enum.TryParse<MajorMarkets>(marketName, true, out MajorMarkets market))
            {
                return market;
            }

            return MajorMarkets.Unknown;
        }

        /// <summary>
        /// Length is enumMaxValue + 1, so any non-negative market value cast to int is a valid
        /// index. If the highest value were 6, the array would have 7 slots. Slots start at
        /// default(T).
        /// </summary>
        public static T[] ProduceMarketIndexedArray<T>()
        {
            return new T[enumMaxValue + 1];
        }

        /// <summary>
        /// Unknown and any market not listed throw ArgumentOutOfRangeException, so callers must
        /// pass a real market.
        /// </summary>
        public static Currencies GetCurrency(this MajorMarkets market)
        {
            switch (market)
            {
                case MajorMarkets.USMARKET:
                case MajorMarkets.UTEX:
                    return Currencies.USD;
                case MajorMarkets.UTEXUSDT:
                case MajorMarkets.USUSDT:
                case MajorMarkets.USMID:
                    return Currencies.USDT;
                case MajorMarkets.VIRTUAL:
                    return Currencies.RUR;
                default:
                    throw new ArgumentOutOfRangeException(nameof(market));
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower, so market must not be null. calledFrom is
        /// filled by the compiler with the caller's member name and appears only in the trace log.
        /// "UtexUsdtDemo" lowercases to "utexusdtdemo" and returns DemoUTEXUSDT. Every string that
        /// ConvertToStatementsMarket produces maps back here, including "USMID" to RealUSMID.
        /// </summary>
        public static TradingMarkets ConvertFromStatementsMarket(string market, [CallerMemberName] string calledFrom = null)
        {

            switch (market.ToLower())
            {
                case "usequities":
                    return TradingMarkets.RealUSMARKET;
                case "usvirtual":
                    return TradingMarkets.RealVIRTUAL;
                case "utex":
                    return TradingMarkets.RealUTEX;
                case "utexusdt":
                    return TradingMarkets.RealUTEXUSDT;
                case "usequitiesdemo":
                    return TradingMarkets.DemoUSMARKET;
                case "usvirtualdemo":
                    return TradingMarkets.DemoVIRTUAL;
                case "utexdemo":
                    return TradingMarkets.DemoUTEX;
                case "utexusdtdemo":
                    return TradingMarkets.DemoUTEXUSDT;
                case "usequitiesusdt":
                    return TradingMarkets.RealUSUSDT;
                case "usequitiesusdtdemo":
                    return TradingMarkets.DemoUSUSDT;
                case "usmid":
                    return TradingMarkets.RealUSMID;
                case "usmiddemo":
                    return TradingMarkets.DemoUSMID;
            }

            // Reached only when no case matched; the market is logged and Unknown is returned
            // rather than throwing.
            Logger.ExecTrace(() => Logger.Trace("Unexpected market {0} was passed from {1}", market.SafeSurround(), calledFrom));
            return TradingMarkets.Unknown;
        }

        /// <summary>
        /// Lazy iterator, so nothing runs until it is enumerated. Unknown and both virtual markets
        /// are dropped first. Any remaining market that ConvertToStatementsMarket maps to an empty
        /// string is logged and skipped, so the output holds only non-empty statement names.
        /// </summary>
        public static IEnumerable<string> FilterStatementsMarkets(IEnumerable<TradingMarkets> allMarkets)
        {
            foreach (var market in allMarkets.Where(NotProhibitedStatementsMarket))
            {
                var convertedMarket = ConvertToStatementsMarket(market);
                // An empty result means the market has no statements name, for example a
                // TradingMarkets value added without a case below.
                if (string.IsNullOrEmpty(convertedMarket))
                {
                    Logger.ExecTrace(() => Logger.Trace("Unexpected market {0}", market.SafeSurround()));
                    continue;
                }

                yield return convertedMarket;
            }
        }

        /// <summary>
        /// Used as the Where predicate above; false for Unknown and both VIRTUAL modes, true for
        /// everything else.
        /// </summary>
        private static bool NotProhibitedStatementsMarket(TradingMarkets arg)
        {
            switch (arg)
            {
                case TradingMarkets.Unknown:
                case TradingMarkets.RealVIRTUAL: //Note: we are not interested in virtual markets at all
                case TradingMarkets.DemoVIRTUAL:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns string.Empty for Unknown or any unlisted value; callers such as
        /// FilterStatementsMarkets treat that as "no mapping".
        /// </summary>
        public static string ConvertToStatementsMarket(TradingMarkets market, [CallerMemberName] string calledFrom = null)
        {
            switch (market)
            {
                case TradingMarkets.RealUSMARKET:
                    return "UsEquities";
                case TradingMarkets.RealVIRTUAL:
                    return "UsVirtual";
                case TradingMarkets.RealUTEX:
                    return "Utex";
                case TradingMarkets.RealUTEXUSDT:
                    return "UtexUsdt";
                case TradingMarkets.RealUSUSDT:
                    return "UsEquitiesUsdt";
                case TradingMarkets.RealUSMID:
                    return "USMID";

                case TradingMarkets.DemoUSMARKET:
                    return "UsEquitiesDemo";
                case TradingMarkets.DemoVIRTUAL:
                    return "UsVirtualDemo";
                case TradingMarkets.DemoUTEX:
                    return "UtexDemo";
                case TradingMarkets.DemoUTEXUSDT:
                    return "UtexUsdtDemo";
                case TradingMarkets.DemoUSUSDT:
                    return "UsEquitiesUsdtDemo";
                case TradingMarkets.DemoUSMID:
                    return "USMIDDemo";
            }

            return string.Empty;
        }

        /// <summary>
        /// A null input or an unlisted value is logged and returns null, so callers must handle a
        /// null result.
        /// </summary>
        public static TradingMarkets? ConvertFromBackofficeMarket(BackofficeMarket? market, [CallerMemberName] string calledFrom = null)
        {
            if (market != null)
            {
                switch (market.Value)
                {
                    case BackofficeMarket.US_EQUITIES:
                        return TradingMarkets.RealUSMARKET;
                    case BackofficeMarket.UTEX:
                        return TradingMarkets.RealUTEX;
                    case BackofficeMarket.UTEXUSDT_REAL:
                        return TradingMarkets.RealUTEXUSDT;
                    case BackofficeMarket.US_EQUITIES_USDT:
                        return TradingMarkets.RealUSUSDT;
                    case BackofficeMarket.USMID:
                        return TradingMarkets.RealUSMID;
                    case BackofficeMarket.US_VIRTUAL:
                        return TradingMarkets.RealVIRTUAL;
                    case BackofficeMarket.US_EQUITIES_DEMO:
                        return TradingMarkets.DemoUSMARKET;
                    case BackofficeMarket.UTEX_DEMO:
                        return TradingMarkets.DemoUTEX;
                    case BackofficeMarket.UTEXUSDT_DEMO:
                        return TradingMarkets.DemoUTEXUSDT;
                    case BackofficeMarket.US_VIRTUAL_DEMO:
                        return TradingMarkets.DemoVIRTUAL;
                    case BackofficeMarket.US_EQUITIES_USDT_DEMO:
                        return TradingMarkets.DemoUSUSDT;
                    case BackofficeMarket.USMIDDemo:
                        return TradingMarkets.DemoUSMID;
                }
            }


            Logger.ExecTrace(() => Logger.Trace("Unexpected market {0} was passed from {1}", market.SafeSurround(), calledFrom));
            return null;
        }

        /// <summary>
        /// Inverse of ConvertFromBackofficeMarket for the same twelve pairs. Null or unmapped
        /// input, such as Unknown, is logged and returns null.
        /// </summary>
        public static BackofficeMarket? ConvertToBackofficeMarket(TradingMarkets? market, [CallerMemberName] string calledFrom = null)
        {
            if (market != null)
            {
                switch (market.Value)
                {
                    case TradingMarkets.RealUSMARKET:
                        return BackofficeMarket.US_EQUITIES;
                    case TradingMarkets.RealUTEX:
                        return BackofficeMarket.UTEX;
                    case TradingMarkets.RealUTEXUSDT:
                        return BackofficeMarket.UTEXUSDT_REAL;
                    case TradingMarkets.RealVIRTUAL:
                        return BackofficeMarket.US_VIRTUAL;
                    case TradingMarkets.RealUSUSDT:
                        return BackofficeMarket.US_EQUITIES_USDT;
                    case TradingMarkets.RealUSMID:
                        return BackofficeMarket.USMID;
                    case TradingMarkets.DemoUSMARKET:
                        return BackofficeMarket.US_EQUITIES_DEMO;
                    case TradingMarkets.DemoUTEX:
                        return BackofficeMarket.UTEX_DEMO;
                    case TradingMarkets.DemoUTEXUSDT:
                        return BackofficeMarket.UTEXUSDT_DEMO;
                    case TradingMarkets.DemoVIRTUAL:
                        return BackofficeMarket.US_VIRTUAL_DEMO;
                    case TradingMarkets.DemoUSUSDT:
                        return BackofficeMarket.US_EQUITIES_USDT_DEMO;
                    case TradingMarkets.DemoUSMID:
                        return BackofficeMarket.USMIDDemo;
                }
            }


            Logger.ExecTrace(() => Logger.Trace("Unexpected market {0} was passed from {1}", market.SafeSurround(), calledFrom));
            return null;
        }

        /// <summary>
        /// Lazy iterator that keeps only markets with a backoffice equivalent. Unlike
        /// FilterStatementsMarkets it keeps the virtual markets. Unmapped ones are still
        /// trace-logged by ConvertToBackofficeMarket, with this method's name as the caller.
        /// </summary>
        public static IEnumerable<BackofficeMarket> FilterBackofficeMarkets(IEnumerable<TradingMarkets> allMarkets)
        {
            foreach (var market in allMarkets)
            {
                var convertedMarket = ConvertToBackofficeMarket(market);
                if (convertedMarket != null) yield return convertedMarket.Value;
            }
        }
    }
}
