/*
 * Helpers that convert between history data requests, server bar messages and OhlcvDataPoint
 * values, and that do the time arithmetic for chart intervals. CreateRequest maps a request's
 * missing range to a HistoryChartRequest, and BuildResponse wraps points back into a response.
 * GetPoints aligns each server bar's time to the start of its interval before converting it. The
 * aggregation helpers give the step between bars, treating Month as one calendar month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.History.Ohlcv
{
    public static class OhlcvDataUtils
    {
        /// <summary>
        /// Prices whose absolute value is below this count as zero in IsZeroBar.
        /// </summary>
        private const double BarEpsilon = 1e-15;

        extension(ChartIntervals interval)
        {
            /// <summary>True for the intervals that bars are aggregated into (those Interval knows).</summary>
            public bool IsAggregation => (Interval)interval != null;
        }

        public static HistoryChartRequest CreateRequest(DataRequest<DateTime, OhlcvDataPoint> dataRequest, string ticker,
                                                        ChartIntervals interval, string userLogin = null)
        {
            return new HistoryChartRequest
                       {
                           BeginTime = dataRequest.MissingStart,
                           EndTime = dataRequest.MissingEnd,
                           Symbol = ticker,
                           Interval = interval,
                           RequestId = dataRequest.RequestId,
                           UserLogin = userLogin
                       };
        }

        /// <summary>
        /// Rounds down to a multiple: AlignTo(15, 47) = 47 - 47 % 15 = 45. An alignToMinutes of
        /// zero throws DivideByZeroException.
        /// </summary>
        public static int AlignTo(int alignToMinutes, int minutesToAligned)
        {
            return minutesToAligned - minutesToAligned % alignToMinutes;
        }

        /// <summary>
        /// Truncates the time to the start of the interval it falls in, dropping seconds and
        /// fractions. The minute, hour and month cases build a new DateTime with Unspecified kind,
        /// while Day and Week keep the input's kind.
        /// </summary>
        public static DateTime AlignPrintTime(this DateTime time, ChartIntervals interval)
        {
            switch (interval)
            {
                case ChartIntervals.Min1:
                    return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
                case ChartIntervals.Min5:
                    // For example, 10:07:42 becomes 10:05:00.
                    return new DateTime(time.Year, time.Month, time.Day, time.Hour, AlignTo(5, time.Minute), 0);
                case ChartIntervals.Min15:
                    return new DateTime(time.Year, time.Month, time.Day, time.Hour, AlignTo(15, time.Minute), 0);
                case ChartIntervals.Min30:
                    return new DateTime(time.Year, time.Month, time.Day, time.Hour, AlignTo(30, time.Minute), 0);
                case ChartIntervals.Hour:
                    return new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0);
                case ChartIntervals.Day:
                    return time.Date;
                case ChartIntervals.Week:
                    // Weeks start on Monday. DayOfWeek is 0 for Sunday, so Sunday moves back 6
                    // days. Wednesday (3) moves back 3 - 1 = 2 days, and .Date then drops the time
                    // of day.
                    int shift = (int)time.DayOfWeek;
                    return time.AddDays(shift == 0 ? -6 : -shift + 1).Date;
                case ChartIntervals.Month:
                    return new DateTime(time.Year, time.Month, 1);
                default:
                    // Intervals not listed above are rejected rather than left unaligned.
                    throw new InvalidOperationException("Unsupported chart interval " + interval);
            }
        }

        public static bool IsZeroBar(this BarChart bar)
        {
            // A bar is zero when all four prices are near zero; volume is not checked.
            return Math.Abs(bar.Open) < BarEpsilon && Math.Abs(bar.High) < BarEpsilon && Math.Abs(bar.Low) < BarEpsilon &&
                   Math.Abs(bar.Close) < BarEpsilon;
        }

        public static bool IsZeroBar(OhlcvDataPoint bar)
        {
            return Math.Abs(bar.Open) < BarEpsilon && Math.Abs(bar.High) < BarEpsilon && Math.Abs(bar.Low) < BarEpsilon &&
                   Math.Abs(bar.Close) < BarEpsilon;
        }

        public static OhlcvDataPoint[] GetPoints(this List<BarChart> serverBars, ChartIntervals interval,
                                                 Func<BarChart, bool> ignoreBar)
        {
            var bars = new List<OhlcvDataPoint>(serverBars.Count + 1);
            foreach (BarChart bar in serverBars)
            {
                // Changes the server bars in place: each BarChart's Time is overwritten with its
                // aligned value before the ignore predicate sees it.
                bar.Time = AlignPrintTime(bar.Time, interval);
                if (!ignoreBar(bar))
                    bars.Add(new OhlcvDataPoint(bar));
            }
            return bars.ToArray();
        }

        public static HistoryChartResponse BuildResponse(IEnumerable<OhlcvDataPoint> points, DataResultType resultType,
                                                         HistoryChartRequest request)
        {
            // Null points give a null Bars list rather than an empty one. The cast to long
            // truncates any fractional volume toward zero.
            var bars = points == null
                           ? null
                           : new List<BarChart>(
                                 points.Select(p => new BarChart
                                                        {
                                                            Interval = request.Interval,
                                                            Symbol = request.Symbol,
                                                            Open = p.Open,
                                                            High = p.High,
                                                            Low = p.Low,
                                                            Close = p.Close,
                                                            Volume = (long)p.Volume,
                                                            Time = p.X
                                                        }));
            return new HistoryChartResponse
            {
                Bars = bars,
                Symbol = request.Symbol,
                UserLogin = request.UserLogin,
                RequestId = request.RequestId,
                DataResultType = resultType
            };
        }

        public static TimeSpan? GetAggregationInterval(this ChartIntervals interval)
        {
            Interval y = (Interval)interval;
            // Only Month returns null here; the other intervals come back as a fixed number of
            // seconds.
            if (interval == ChartIntervals.Month) // aggregating monthly time points isn't supported yet
                return null;
            return TimeSpan.FromSeconds(y.GetSeconds());
        }

        public static DateTime AddAggregationInterval(this DateTime time, ChartIntervals interval)
        {
            TimeSpan? nullableStep = GetAggregationInterval(interval);
            // A null step means Month, so one calendar month is added. Because AddMonths clamps to
            // the last valid day, Jan 31 becomes Feb 28 or 29.
            return nullableStep == null ? time.AddMonths(1) : time + nullableStep.Value;
        }

        public static TimeSpan GetAggregationIntervalApprox(this ChartIntervals interval)
        {
            TimeSpan? nullableStep = GetAggregationInterval(interval);
            if (nullableStep != null)
                return nullableStep.GetValueOrDefault();
            // Month is approximated as 30 days for callers that need a fixed length.
            return TimeSpan.FromDays(30);
        }
    }
}
