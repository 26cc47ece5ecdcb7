/*
 * Represents a calendar day by wrapping a DateTime whose time of day must be midnight. The
 * constructors, Today, ParseExact and AddDays all pass through the DateTime constructor, which
 * enforces that rule. Comparison, equality, hashing and the ordering operators defer to the
 * wrapped DateTime. Formatting maps the round-trip and sortable specifiers to a plain
 * year-month-day string.
 */
using System;

namespace Jalvivex.Common.Time
{
    public readonly struct Date : IComparable<Date>, IComparable, IEquatable<Date>, IFormattable
    {
        /// <summary>
        /// Holds the day at midnight; its Kind is stored as passed, not checked or converted.
        /// </summary>
        private readonly DateTime _date;

        /// <summary>
        /// Invalid year, month or day values throw from the DateTime constructor before the
        /// midnight check runs.
        /// </summary>
        public Date(int year, int month, int day)
            : this(new DateTime(year, month, day))
        {
        }

        public Date(DateTime date)
        {
            // Even one tick past midnight is rejected, so clock readings must be truncated with
            // the Date property first.
            if (date.TimeOfDay != TimeSpan.Zero)
            {
                throw new ArgumentException("Should be date-only (without time)", nameof(date));
            }

            this._date = date;
        }

        /// <summary>
        /// DateTime.Today is the local day at midnight, so the check passes.
        /// </summary>
        public static Date Today => new Date(DateTime.Today);

        /// <summary>
        /// Implicit because a Date converts to a DateTime without losing information.
        /// </summary>
        public static implicit operator DateTime(Date date)
        {
            return date._date;
        }

        /// <summary>
        /// Throws ArgumentException when the parsed text carries a time other than midnight, such
        /// as a pattern with hours applied to a 10:30 value.
        /// </summary>
        public static Date ParseExact(string s, string format, IFormatProvider provider)
        {
            return new Date(DateTime.ParseExact(s, format, provider));
        }

        public Date AddDays(int value)
        {
            return new Date(this._date.AddDays(value));
        }

        /// <summary>
        /// Returns DateTime rather than Date because the result usually has a time part.
        /// </summary>
        public DateTime Add(TimeSpan value)
        {
            return this._date.Add(value);
        }

        /// <summary>
        /// For example, adding 1.5 yields 01:30 on the same day, which a Date could not hold.
        /// </summary>
        public DateTime AddHours(double value)
        {
            return this._date.AddHours(value);
        }

        public int CompareTo(Date other)
        {
            return this._date.CompareTo(other._date);
        }

        public int CompareTo(object obj)
        {
            // Null sorts before any Date, following the IComparable convention.
            if (obj is null)
            {
                return 1;
            }

            Date other;
            if (obj is Date)
            {
                other = (Date)obj;
            }
            else
            {
                throw new ArgumentException("Must be of Date type", nameof(obj));
            }

            return this.CompareTo(other);
        }

        /// <summary>
        /// DateTime equality compares ticks only, so the same day with different Kind values is
        /// equal, and GetHashCode agrees.
        /// </summary>
        public bool Equals(Date other)
        {
            return this._date.Equals(other._date);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (obj is Date)
            {
                var other = (Date)obj;
                return this.Equals(other);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this._date.GetHashCode();
        }

        public static bool operator ==(Date left, Date right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Date left, Date right)
        {
            return !left.Equals(right);
        }

        public static bool operator <=(Date left, Date right)
        {
            return left._date <= right._date;
        }

        public static bool operator <(Date left, Date right)
        {
            return left._date < right._date;
        }

        public static bool operator >(Date left, Date right)
        {
            return left._date > right._date;
        }

        public static bool operator >=(Date left, Date right)
        {
            return left._date >= right._date;
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format, IFormatProvider provider = null)
        {
            // These specifiers would add a time part on DateTime, so they are replaced by a
            // year-month-day pattern that ignores provider.
            switch (format)
            {
                case "O":
                case "o":
                case "s":
                    return this._date.ToString("yyyy-MM-dd");
                case null:
                    // Falls back to the short date pattern of provider, or of the current culture
                    // when provider is null.
                    format = "d";
                    break;
            }

            return this._date.ToString(format, provider);
        }
    }
}
