/*
 * Defines a fixed set of chart intervals, each pairing an optional TimeSpan with a ChartIntervals
 * value, and uses them to step DateTime values onto interval boundaries and align them to those
 * boundaries. Instances exist only as the static fields, so equality works by reference and
 * ordering works by position in availableIntervals. Month has no TimeSpan because its length
 * varies. The span-based methods throw for Month, while stepping and aligning handle it by
 * calendar.
 */
using System;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.History
{
  public class Interval
  {
    public static readonly Interval OneMinute = new Interval(TimeSpan.FromMinutes(1), ChartIntervals.Min1);
    public static readonly Interval FiveMinutes = new Interval(TimeSpan.FromMinutes(5), ChartIntervals.Min5);
    public static readonly Interval FifteenMinutes = new Interval(TimeSpan.FromMinutes(15), ChartIntervals.Min15);
    public static readonly Interval ThirtyMinutes = new Interval(TimeSpan.FromMinutes(30), ChartIntervals.Min30);
    public static readonly Interval Hour = new Interval(TimeSpan.FromHours(1), ChartIntervals.Hour);
    public static readonly Interval Day = new Interval(TimeSpan.FromDays(1), ChartIntervals.Day);
    public static readonly Interval Week = new Interval(TimeSpan.FromDays(7), ChartIntervals.Week);
    /// <summary>
    /// A null span marks the variable-length month; GetSeconds and GetTimeSpan throw for it.
    /// </summary>
    public static readonly Interval Month = new Interval(null, ChartIntervals.Month);

    /// <summary>
    /// This order, shortest to longest, is the ranking used by the comparison operators and the
    /// index read by GetInterval.
    /// </summary>
    private static readonly Interval[] availableIntervals = { OneMinute, FiveMinutes, FifteenMinutes, ThirtyMinutes, Hour, Day, Week, Month };

    private readonly ChartIntervals dataInterval;
    private readonly TimeSpan? timeSpan;

    public ChartIntervals DataInterval => dataInterval;

    public static Interval GetInterval(int index)
    {
      // An out-of-range index falls back to OneMinute rather than throwing.
      if (index >= availableIntervals.Length || index < 0)
        return availableIntervals[0];

      return availableIntervals[index];
    }

    public int GetSeconds()
    {
      if (timeSpan == null)
        throw new InvalidOperationException("Cannot get seconds for month - month length in days is not equal");
      return (int)timeSpan.Value.TotalSeconds;
    }

    public TimeSpan GetTimeSpan()
    {
      if (timeSpan == null)
        throw new InvalidOperationException("Cannot get timespan for month");
      return timeSpan.Value;
    }

    private Interval(TimeSpan? interval, ChartIntervals dataInterval)
    {
      timeSpan = interval;
      this.dataInterval = dataInterval;
    }

    /// <summary>
    /// An interval not in the array, such as null from an unknown ChartIntervals conversion, gets
    /// index -1 and so compares below every listed interval.
    /// </summary>
    public static bool operator >(Interval interval1, Interval interval2)
    {
      return Array.IndexOf(availableIntervals, interval1) > Array.IndexOf(availableIntervals, interval2);
    }

    public static bool operator <(Interval interval1, Interval interval2)
    {
      return Array.IndexOf(availableIntervals, interval1) < Array.IndexOf(availableIntervals, interval2);
    }

    /// <summary>
    /// Adds one span, or one calendar month for Month, then aligns down. For example, 10:07 with
    /// FiveMinutes gives 10:12, which aligns to 10:10.
    /// </summary>
    public DateTime GetNextIntervalPoint(DateTime dateTime)
    {
      DateTime nextPoint;
      if (timeSpan != null)
        nextPoint = dateTime + timeSpan.Value;
      else if (this == Month)
        nextPoint = dateTime.AddMonths(1);
      else
        throw new NotSupportedException();

      return AlignToTheLeftIntervalPoint(nextPoint);
    }

    /// <summary>
    /// Truncates to the start of the interval that contains dateTime. Results built with the
    /// DateTime constructor have DateTimeKind.Unspecified, while the Week branch keeps the input's
    /// Kind through Date.
    /// </summary>
    public DateTime AlignToTheLeftIntervalPoint(DateTime dateTime)
    {
      if (this == OneMinute)
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);

      if (this == FiveMinutes)
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, AlignTo(5, dateTime.Minute), 0);

      if (this == FifteenMinutes)
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, AlignTo(15, dateTime.Minute), 0);

      if (this == ThirtyMinutes)
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, AlignTo(30, dateTime.Minute), 0);

      if (this == Hour)
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 0, 0);

      if (this == Day)
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0);

      if (this == Week)
      {
        // DayOfWeek counts from Sunday as 0, so it is shifted to count from Monday; this returns
        // the Monday of that week at midnight.
        var dayOfWeek = ((int)dateTime.DayOfWeek + 6) % 7;
        return dateTime.Date.AddDays(-dayOfWeek);
      }

      if (this == Month)
        return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0);

      throw new NotSupportedException();
    }

    /// <summary>
    /// Rounds minutes down to a multiple: with 15 and 47, 47 % 15 = 2, so the result is 45.
    /// </summary>
    private static int AlignTo(int alignToMinutes, int minutesToAligned)
    {
      return minutesToAligned - (minutesToAligned % alignToMinutes);
    }

    public static implicit operator ChartIntervals(Interval interval)
    {
      return interval.DataInterval;
    }

    /// <summary>
    /// Returns null when no listed interval has that ChartIntervals value.
    /// </summary>
    public static implicit operator Interval(ChartIntervals interval)
    {
      return availableIntervals.FirstOrDefault(i => i.dataInterval == interval);
    }
  }
}
