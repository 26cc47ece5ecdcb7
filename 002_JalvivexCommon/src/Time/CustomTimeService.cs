using System;
using System.Threading;

namespace Jalvivex.Common.Time
{
    public class CustomTimeService
    {
        /// <summary>
        /// long.MaxValue means "no server time yet". A real offset can never reach it, because both
        /// tick counts stay within DateTime's range, which is far below long.MaxValue.
        /// </summary>
        private const long TimeDiffNotSet = long.MaxValue;

        private long _timeDiff = TimeDiffNotSet;

        public CustomTimeService(DateTime? serverTime = null)
        {
            if (serverTime != null)
            {
                this.UpdateDiff(serverTime.Value);
            }
        }

        /// <summary>
        /// Converts the time received from the local machine into the "actual" time.
        /// Method is supposed to be thread-safe.
        /// </summary>
        public DateTime GetTimeFromLocalTime(DateTime localTime)
        {
            // Interlocked.Read keeps the 64-bit read atomic even on 32-bit processes, where a
            // plain long read can tear while UpdateDiff writes.
            var diffInTicks = Interlocked.Read(ref this._timeDiff);
            if (diffInTicks == TimeDiffNotSet)
            {
                /// return the original time because there's no other data available.
                return localTime;
            }
            // AddTicks throws ArgumentOutOfRangeException if the shifted time falls outside
            // DateTime's range.
            return localTime.AddTicks(diffInTicks);
        }

        /// <summary>
        /// Converts the time received from the local machine into the "actual" time.
        /// Method is supposed to be thread-safe.
        /// </summary>
        public DateTimeOffset GetTimeFromLocalTime(DateTimeOffset localTime)
        {
            var diffInTicks = Interlocked.Read(ref this._timeDiff);
            if (diffInTicks == TimeDiffNotSet)
            {
                /// return the original time because there's no other data available.
                return localTime;
            }
            return localTime.AddTicks(diffInTicks);
        }

        /// <summary>
        /// Gets the current time in UTC.
        /// </summary>
        public DateTime GetUtcTime()
        {
            return this.GetTimeFromLocalTime(DateTime.UtcNow);
        }

        public DateTimeOffset GetNowDateTimeOffset()
        {
            // The offset is added to a local-time DateTimeOffset; AddTicks keeps the original
            // Offset and moves only the clock.
            return this.GetTimeFromLocalTime(DateTimeOffset.Now);
        }

        /// <summary>
        /// Updates the custom time using a "server" time. Method is supposed to be thread-safe.
        /// </summary>
        public void UpdateDiff(DateTime serverTime)
        {
            // The offset is measured against UtcNow, so serverTime is expected in UTC. Server
            // 10:00:05 against local 10:00:00 stores +50,000,000 ticks (5 s).
            Interlocked.Exchange(ref this._timeDiff, serverTime.Ticks - DateTime.UtcNow.Ticks);
        }
    }
}
