/*
 * Maps each supported market to one of three zones (eastern, Russian, London) and converts between
 * UTC, the machine's local time and local market wall time. The static constructor loads the zones
 * once. It prefers serialized definitions from resources and falls back to system ids, choosing
 * Windows or IANA ids by OS. It also loads an OS Russian zone and a last-fallback Russian zone,
 * and both are used only when a Russian wall time is invalid. London is special-cased throughout:
 * it is treated as UTC with a zero offset all year, so its conversions only relabel the DateTime
 * kind. Unmapped markets make the Get and Convert methods throw NotImplementedException, while
 * TryConvertUtcToLocalMarketTime returns null.
 */
using System;
using System.Runtime.InteropServices;
using Jalvivex.Common.Properties;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Common.MarketDateTime
{
	public static class MarketTimeZones
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private static readonly TimeZoneInfo russian;
        private static readonly TimeZoneInfo eastern;
        private static readonly TimeZoneInfo gmt;
        /// <summary>
        /// Stays null if the system has no Russian zone, in which case the invalid-time fallback
        /// goes straight to russianZoneLastFallbackForChina.
        /// </summary>
        private static readonly TimeZoneInfo russianZoneProvidedByOs;
        /// <summary>
        /// Deserialized from a resource string with no system fallback; used only when a local time
        /// is invalid in the primary Russian zone and in the OS zone, or when the OS zone is
        /// missing.
        /// </summary>
        private static readonly TimeZoneInfo russianZoneLastFallbackForChina;

        public const string RussianTimeZoneWindowsId = "Russian Standard Time";
        private const string EasternTimeZoneWindowsId = "Eastern Standard Time";

        private const string GmtTimeZoneWindowsId = "GMT Standard Time";
        private const string RussianTimeZoneLinuxId = "Europe/Moscow";
        private const string EasternTimeZoneLinuxId = "America/New_York";
        private const string GmtTimeZoneLinuxId = "Europe/London";

        static MarketTimeZones()
        {
            // System lookups take Windows ids on Windows and IANA ids elsewhere, so the id set is
            // chosen per platform.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                russian = GetTimeZoneInfo(Resources.russianTimeZoneInfo, RussianTimeZoneWindowsId);
                eastern = GetTimeZoneInfo(Resources.easternTimeZoneInfo, EasternTimeZoneWindowsId);
                // London has no resource definition and always comes from the system; if that
                // lookup throws inside the static constructor, the whole type fails to initialize.
                gmt = GetTimeZoneInfo(null, GmtTimeZoneWindowsId);

                // Failure to find the OS Russian zone is only logged, unlike the lookups above,
                // and leaves russianZoneProvidedByOs null.
                try
                {
                    russianZoneProvidedByOs = TimeZoneInfo.FindSystemTimeZoneById(RussianTimeZoneWindowsId);
                }
                catch (Exception e)
                {
                    logger.Info(e, "Unable to get '{0}' timezone from system", RussianTimeZoneWindowsId);
                }
            }
            else
            {
                russian = GetTimeZoneInfo(Resources.russianTimeZoneInfo, RussianTimeZoneLinuxId);
                eastern = GetTimeZoneInfo(Resources.easternTimeZoneInfo, EasternTimeZoneLinuxId);
                gmt = GetTimeZoneInfo(null, GmtTimeZoneLinuxId);
                try
                {
                    russianZoneProvidedByOs = TimeZoneInfo.FindSystemTimeZoneById(RussianTimeZoneLinuxId);
                }
                catch (Exception e)
                {
                    logger.Info(e, "Unable to get '{0}' timezone from system", RussianTimeZoneLinuxId);
                }
            }

            russianZoneLastFallbackForChina = TimeZoneInfo.FromSerializedString(Resources.russianTimeZoneInfoLastFallback);

        }

        /// <summary>
        /// A null or empty serialized string selects the system zone by id; otherwise the string is
        /// deserialized and the id is not used.
        /// </summary>
        private static TimeZoneInfo GetTimeZoneInfo(string timeZoneInfoString, string systemId)
        {
            if (string.IsNullOrEmpty(timeZoneInfoString))
            {
                return TimeZoneInfo.FindSystemTimeZoneById(systemId);
            }
            return TimeZoneInfo.FromSerializedString(timeZoneInfoString);
        }

        #region GetInstrumentTimeZoneInfo

        /// <summary>
        /// Uses the same market-to-zone mapping as GetMarketTimeZoneInfo, so it throws for the same
        /// unmapped markets.
        /// </summary>
        public static TimeZoneInfo GetInstrumentTimeZoneInfo(MajorMarkets market)
        {
            return GetMarketTimeZoneInfo(market);
        }

        #endregion

        #region GetMarketTimeZoneInfo

        public static TimeZoneInfo GetMarketTimeZoneInfo(MajorMarkets market)
        {
            var timeZone = FindMarketTimeZoneInfo(market);

            if (timeZone == null)
            {
                throw new NotImplementedException(string.Format("Unable to infer time zone of the {0} market", market));
            }

            return timeZone;
        }

        private static TimeZoneInfo FindMarketTimeZoneInfo(MajorMarkets market)
        {
            // The three US markets map to eastern, VIRTUAL to Russian, and both UTEX markets to
            // London; anything else falls through to null.
            switch (market)
            {
                case MajorMarkets.USMARKET:
                case MajorMarkets.USUSDT:
                case MajorMarkets.USMID:
                    {
                        return eastern;
                    }
                case MajorMarkets.VIRTUAL:
                    {
                        return russian;
                    }
                case MajorMarkets.UTEX:
                case MajorMarkets.UTEXUSDT:
                    {
                        return gmt;
                    }
            }
            return null;
        }

        #endregion

        #region ConvertToMarketTime

        public static DateTime ConvertToLocalMarketTime(DateTimeOffset dateTime, MajorMarkets market)
        {
            return ConvertUtcToLocalMarketTime(dateTime.UtcDateTime, market);
        }

        public static DateTime ConvertUtcToLocalMarketTime(DateTime utcDateTime, MajorMarkets market)
        {
            var timeZone = GetMarketTimeZoneInfo(market);
            return TryConvertUtcToTimeZone(utcDateTime, timeZone);
        }

        public static DateTime ConvertUtcToExchangeTime(DateTime utcDateTime, ExchangeTime exchangeTime)
        {
            // Any value other than Moscow selects the eastern zone, so London is never used by
            // this method.
            return TryConvertUtcToTimeZone(utcDateTime, exchangeTime == ExchangeTime.Moscow ? russian : eastern);
        }

        public static DateTimeOffset ConvertUtcToMarketTime(DateTime utcDateTime, MajorMarkets market)
        {
            var timeZone = GetMarketTimeZoneInfo(market);
            // The offset is taken from the UTC instant itself; for London it is forced to zero to
            // agree with the relabelled clock value.
            return new DateTimeOffset(TryConvertUtcToTimeZone(utcDateTime, timeZone),
                Equals(timeZone, gmt) ? TimeSpan.Zero : timeZone.GetUtcOffset(utcDateTime));
        }

        public static DateTimeOffset ConvertUtcToMarketTime(DateTimeOffset utcDateTime, MajorMarkets market)
        {
            var timeZone = GetMarketTimeZoneInfo(market);
            // An input whose offset equals the zone's base (standard) offset is returned as is,
            // without consulting daylight rules; any other offset goes through
            // TimeZoneInfo.ConvertTime.
            return utcDateTime.Offset.Equals(timeZone.BaseUtcOffset)
                ? utcDateTime
                : TimeZoneInfo.ConvertTime(utcDateTime, timeZone);
        }

        /// <summary>
        /// Unlike ConvertUtcToLocalMarketTime, an unmapped market gives null here instead of an
        /// exception.
        /// </summary>
        public static DateTime? TryConvertUtcToLocalMarketTime(DateTime utcDateTime, MajorMarkets market)
        {
            var timeZone = FindMarketTimeZoneInfo(market);
            return timeZone != null ? (DateTime?) TryConvertUtcToTimeZone(utcDateTime, timeZone) : null;
        }

        /// <summary>
        /// For London the clock value is kept and only its kind is cleared, so 14:00 UTC in July
        /// stays 14:00, not 15:00. For other zones ConvertTimeFromUtc rejects a DateTime of kind
        /// Local.
        /// </summary>
        private static DateTime TryConvertUtcToTimeZone(DateTime utcDateTime, TimeZoneInfo zone)
        {
            if (Equals(zone, gmt))
            {
                return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Unspecified);
            }
            return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, zone);
        }
        #endregion

        #region ConvertUtcToLocalInstrumentTime

        /// <summary>
        /// The instrument argument is not used; the zone comes only from fallbackMarket.
        /// </summary>
        public static DateTime ConvertUtcToLocalInstrumentTime(DateTime utcDateTime, FinancialInstrument instrument, MajorMarkets fallbackMarket)
        {
            return ConvertUtcToLocalInstrumentTime(utcDateTime, fallbackMarket);
        }

        public static DateTime ConvertUtcToLocalInstrumentTime(DateTime utcDateTime, MajorMarkets market)
        {
            var timeZone = GetInstrumentTimeZoneInfo(market);
            if (Equals(timeZone, gmt))
            {
                return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Unspecified);
            }
            return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, timeZone);
        }
        #endregion

        #region ConvertLocalMarketTimeToUtc

        /// <summary>
        /// Extension method: the DateTime is read as a wall-clock time in the market's zone and
        /// converted to UTC.
        /// </summary>
        public static DateTime ConvertLocalMarketTimeToUtc(this DateTime dateTime, MajorMarkets market)
        {
            var timeZone = GetMarketTimeZoneInfo(market);
            return ConvertLocalMarketTimeToUtc(dateTime, timeZone);
        }

        private static DateTime ConvertLocalMarketTimeToUtc(DateTime dateTime, TimeZoneInfo localTimeZone)
        {
            // For the Russian zone only, a wall time that doesn't exist in the resource definition
            // is retried in the OS zone and then in the last-fallback zone. If it is invalid there
            // too, ConvertTimeToUtc throws.
            if (ReferenceEquals(localTimeZone, russian) && localTimeZone.IsInvalidTime(dateTime))
            {
                localTimeZone = russianZoneProvidedByOs;

                if (localTimeZone == null || localTimeZone.IsInvalidTime(dateTime))
                {
                    localTimeZone = russianZoneLastFallbackForChina;
                }
            }

            // London is treated as UTC again: 09:00 London becomes 09:00 with kind Utc, whatever
            // the season.
            if (Equals(localTimeZone, gmt))
            {
                return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            }
            return TimeZoneInfo.ConvertTimeToUtc(dateTime, localTimeZone);
        }

        #endregion

        #region ConvertLocalTimeToInstrumentTime
        public static DateTime ConvertLocalTimeToMarketTime(DateTime time, MajorMarkets market)
        {
            return ConvertLocalTimeToAnotherLocalTime(time, GetMarketTimeZoneInfo(market));
        }

        public static DateTime ConvertLocalTimeToInstrumentTime(DateTime time, FinancialInstrument instrument, MajorMarkets fallbackMarket)
        {
            return ConvertLocalTimeToInstrumentTime(time, fallbackMarket);
        }

        public static DateTime ConvertLocalTimeToInstrumentTime(DateTime time, MajorMarkets market)
        {
            return ConvertLocalTimeToAnotherLocalTime(time, GetInstrumentTimeZoneInfo(market));
        }

        private static DateTime ConvertLocalTimeToAnotherLocalTime(DateTime time, TimeZoneInfo timeZone)
        {
            // For a London target, the machine-local time is converted to UTC and relabelled
            // Local, so the caller receives the UTC clock value; for example, 12:00 on a UTC+3
            // machine becomes 09:00.
            if (Equals(timeZone, gmt))
            {
                return DateTime.SpecifyKind(ConvertLocalMarketTimeToUtc(time, TimeZoneInfo.Local), DateTimeKind.Local);
            }
            return TimeZoneInfo.ConvertTime(time, TimeZoneInfo.Local, timeZone);
        }
        #endregion

        #region Market time zone info

        #region GetMarketTimeCurrentUtcOffset

        /// <summary>
        /// Returns whole and fractional hours, such as -4 for eastern in summer, -5 in winter and 0
        /// for London.
        /// </summary>
        public static double GetMarketTimeCurrentUtcOffset(MajorMarkets market)
        {
            return GetMarketTimeUtcOffsetTimeSpanWithUtcTime(DateTime.UtcNow, market).TotalHours;
        }
        #endregion

        #region GetMarketTimeUtcOffsetTimeSpanWithUtcTime

        public static TimeSpan GetMarketTimeUtcOffsetTimeSpanWithUtcTime(DateTime currentUtcTime, MajorMarkets market)
        {
            var timeZone = GetMarketTimeZoneInfo(market);
            // The UTC instant is first turned into market wall time, and the offset is then read
            // for that wall time.
            var currentMarketTime = Equals(timeZone, gmt) 
                ? DateTime.SpecifyKind(currentUtcTime, DateTimeKind.Unspecified)
                : TimeZoneInfo.ConvertTimeFromUtc(currentUtcTime, timeZone);
            // For London the offset is zero all year, matching the conversions.
            return Equals(timeZone, gmt) ? TimeSpan.Zero : timeZone.GetUtcOffset(currentMarketTime);
        }
        #endregion

        #region GetMarketTimeUtcOffsetTimeSpan

        /// <summary>
        /// The argument is a wall time in the market zone, not UTC; for London zero is returned for
        /// any date.
        /// </summary>
        public static TimeSpan GetMarketTimeUtcOffsetTimeSpan(DateTime currentMarketTime, MajorMarkets market)
        {
            var timeZone = GetMarketTimeZoneInfo(market);
            if (Equals(timeZone, gmt))
            {
                return TimeSpan.Zero;
            }
            return timeZone.GetUtcOffset(currentMarketTime);
        }
        #endregion

        #endregion

        #region Instrument time zone info
        /// <summary>
        /// As with the other instrument overloads, the offset comes only from fallbackMarket's
        /// zone.
        /// </summary>
        public static TimeSpan GetInstrumentTimeUtcOffsetTimeSpan(DateTime currentMarketTime, FinancialInstrument instrument, MajorMarkets fallbackMarket)
        {
            var timeZone = GetInstrumentTimeZoneInfo(fallbackMarket);
            if (Equals(timeZone, gmt))
            {
                return TimeSpan.Zero;
            }
            return timeZone.GetUtcOffset(currentMarketTime);
        } 
        #endregion

        #region GetMarketTimeWithOffset

        public static DateTimeOffset GetMarketTimeWithOffset(DateTime localMarketTime, MajorMarkets market)
        {
            // Utc-kind input is rejected. A Local-kind value only succeeds when the market offset
            // equals the machine's offset, because the DateTimeOffset constructor enforces that.
            if (localMarketTime.Kind == DateTimeKind.Utc)
            {
                throw new ArgumentException("Should be local time on market", "localMarketTime");
            }
            return new DateTimeOffset(localMarketTime, GetMarketTimeUtcOffsetTimeSpan(localMarketTime, market));
        }

        public static DateTimeOffset GetInstrumentTimeWithOffset(DateTime localInstrumentTime, FinancialInstrument instrument, MajorMarkets fallbackMarket)
        {
            if (localInstrumentTime.Kind == DateTimeKind.Utc)
            {
                throw new ArgumentException("Should be local time on market", "localInstrumentTime");
            }
            // For London the value is relabelled Utc with a zero offset, so 08:00 stays
            // 08:00+00:00, and the Local-kind check above can't fail.
            if (Equals(GetInstrumentTimeZoneInfo(fallbackMarket), gmt))
            {
                return new DateTimeOffset(DateTime.SpecifyKind(localInstrumentTime, DateTimeKind.Utc), TimeSpan.Zero);
            }
            return new DateTimeOffset(localInstrumentTime, GetInstrumentTimeUtcOffsetTimeSpan(localInstrumentTime, instrument, fallbackMarket));
        }


        /// <summary>
        /// Extension form used by MarketResetUtils to turn a market wall time into an absolute
        /// instant.
        /// </summary>
        public static DateTimeOffset AddMarketTimeOffset(this DateTime localMarketTime, MajorMarkets market)
        {
            return GetMarketTimeWithOffset(localMarketTime, market);
        }
        public static DateTimeOffset AddInstrumentTimeOffset(this DateTime localInstrumentTime, FinancialInstrument instrument, MajorMarkets fallbackMarket)
        {
            return GetInstrumentTimeWithOffset(localInstrumentTime, instrument, fallbackMarket);
        } 
        #endregion
    }
}
