/*
 * Converts between DateTime and Unix time as unsigned seconds, milliseconds or nanoseconds since
 * 1970-01-01 UTC, and converts a time from a given zone to UTC.
 */
using System;

namespace Jalvivex.Common.Utils
{
    public static class UnixTimeExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// FindSystemTimeZoneById throws if an id is not found, and since this happens during
        /// static initialization, it surfaces as TypeInitializationException on first use of the
        /// class.
        /// </summary>
        public static readonly TimeZoneInfo NewYorkTimezone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
        public static readonly TimeZoneInfo UtcTimezone = TimeZoneInfo.FindSystemTimeZoneById("UTC");// UTC == GMT

        public static DateTime FromUnixSecondsToDateTime(this ulong timestamp) { return UnixEpoch.AddSeconds(timestamp); }

        public static DateTime FromUnixMillisecondsToDateTime(this ulong timestamp) { return UnixEpoch.AddMilliseconds(timestamp); }

        /// <summary>
        /// The count is divided by 1e6 to get fractional milliseconds as a double, so precision
        /// below a millisecond depends on double rounding.
        /// </summary>
        public static DateTime FromUnixNanosecondsToDateTime(this ulong timestamp) { return UnixEpoch.AddMilliseconds((double)timestamp / 1e6); }

        /// <summary>
        /// DateTime subtraction ignores Kind, so a Local value is measured as if it were UTC. The
        /// cast truncates toward zero.
        /// </summary>
        public static ulong ToUnixTimeSeconds(this DateTime dt) { return (ulong)(dt - UnixEpoch).TotalSeconds; }

        public static ulong ToUnixTimeMilliseconds(this DateTime dt) { return (ulong)(dt - UnixEpoch).TotalMilliseconds; }

        /// <summary>
        /// Whole milliseconds are taken before multiplying, so precision below a millisecond is
        /// lost: 1.5 ms gives 1000000 ns.
        /// </summary>
        public static ulong ToUnixTimeNanoseconds(this DateTime dt) { return (ulong)(dt - UnixEpoch).TotalMilliseconds * 1000000; }

        public static DateTime ConvertToUtc(this DateTime original, TimeZoneInfo sourceTimezone)
        {
            // Setting Kind to Unspecified makes ConvertTime read the value as wall-clock time in
            // sourceTimezone, instead of rejecting a Utc or Local kind that does not match the
            // source zone.
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(original, DateTimeKind.Unspecified), sourceTimezone, UtcTimezone);
        }
    }
}
