/*
 * Pairs a schedule event type with its time so that events can be stored, compared and hashed as
 * values. Whether an event leaves the market open is decided only by the numeric value of its
 * type.
 */
using System;

namespace Jalvivex.Common.TradeSchedule
{
    public struct TradeScheduleEvent : IEquatable<TradeScheduleEvent>
    {
        private readonly TradeScheduleEventType type;
        /// <summary>
        /// Stored exactly as passed; the constructor neither converts it to UTC nor checks its
        /// Kind.
        /// </summary>
        private readonly DateTime datetimeUtc;

        public TradeScheduleEvent(TradeScheduleEventType type, DateTime datetimeUtc)
        {
            this.type = type;
            this.datetimeUtc = datetimeUtc;
        }

        public TradeScheduleEventType Type
        {
            get { return type; }
        }

        public DateTime Time
        {
            get { return datetimeUtc; }
        }

        public static bool IsMarketOpen(TradeScheduleEventType eventType)
        {
            // A type whose underlying value is above the enum's zero value counts as open; zero
            // and negative values count as closed.
            return eventType > default(TradeScheduleEventType);
        }

        public bool IsMarketOpen()
        {
            return IsMarketOpen(type);
        }

        public override string ToString()
        {
            return $"{datetimeUtc} - {type}";
        }

        public bool Equals(TradeScheduleEvent other)
        {
            // DateTime equality compares ticks only, so Kind affects neither equality nor the
            // hash.
            return type == other.type && datetimeUtc == other.datetimeUtc;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            return obj is TradeScheduleEvent && Equals((TradeScheduleEvent)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var ticks = datetimeUtc.Ticks;
                // Folds the 64-bit tick count into 32 bits by XORing its low and high halves, then
                // mixes in the type; unchecked keeps the narrowing casts from throwing in checked
                // builds.
                return (int)type ^ (int)ticks ^ (int)(ticks >> 32);
            }
        }

        public static bool operator ==(TradeScheduleEvent left, TradeScheduleEvent right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(TradeScheduleEvent left, TradeScheduleEvent right)
        {
            return !left.Equals(right);
        }
    }
}
