/*
 * Computes a volume-weighted average price line with upper and lower standard-deviation bands from
 * bar high, low, close and volume, in its own arithmetic rather than a TA-Lib call. One pass sums
 * volume, price times volume and squared price times volume. Those sums restart whenever
 * IsTimePeriodChanged sees a bar enter a new period chosen by TimePeriod, and NumDevUp and
 * NumDevDown scale the bands.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromOhlc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.History.Ohlcv;
using NLog;
using System;
using TicTacTec.TA.Library;
using System.Linq;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Multiple.FromOhlcv
{
    [IndicatorMetadata(typeof(VwapIndicatorMetadata))]
    public class VwapIndicatorDataProvider
        : IndicatorDataProvider<DateTime, VwapIndicatorDataPoint, OhlcvDataPoint, OhlcvIndicatorInPoints, VwapIndicatorOutPoints>
    {
        public const string NumDevUpKey = "NumDevUp";
        public const string NumDevDownKey = "NumDevDown";
        public const string TimePeriodKey = "TimePeriod";

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public VwapIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(OhlcvIndicatorExtractor.Instance, VwapIndicatorBuilder.Instance, settings, historyDataManager)
        {
        }

        protected int NumDevUp
        {
            get { return (int)Settings[NumDevUpKey]; }
        }

        protected int NumDevDown
        {
            get { return (int)Settings[NumDevDownKey]; }
        }

        protected VwapIntervals TimePeriod
        {
            get { return (VwapIntervals)Settings[TimePeriodKey]; }
        }

        protected override Core.RetCode Indicator(int startIdx, int endIdx, OhlcvIndicatorInPoints srcDataPoints, out int begIdx, out int nbElement, VwapIndicatorOutPoints dstDataPoints)
        {
            // The running sums restart only at index 0 or at a period boundary, so values are
            // rebuilt from the first destination slot rather than from startIdx.
            CalculateVwapIndicatorPoints(srcDataPoints, dstDataPoints, 0, dstDataPoints.Length);

            begIdx = startIdx;
            nbElement = endIdx + 1;
            return Core.RetCode.Success;
        }

        private void CalculateVwapIndicatorPoints(OhlcvIndicatorInPoints srcDataPoints, VwapIndicatorOutPoints dstDataPoints, int fromIndex, int toIndex)
        {
            // For the current period only, these hold total volume, the sum of typical price times
            // volume, and the sum of typical price squared times volume.
            double accumulationVolume = 0;
            double accumulationCumVol = 0;
            double accumulationCumVolSquared = 0;

            for (int i = fromIndex; i < toIndex; ++i)
            {
                double volume = srcDataPoints.Volume[i];
                // Typical price is the mean of high, low and close; for example, high 12, low 9
                // and close 12 give 11.
                double typicalPrice = (double)(srcDataPoints.High[i] + srcDataPoints.Low[i] + srcDataPoints.Close[i]) / 3.0;

                double cumVol = volume * typicalPrice;
                
                double cumulativeCumVol; 
                // The first bar has no predecessor, so the sums start from it alone; at a period
                // boundary they restart from the current bar instead of adding to the previous
                // period.
                if ((i == 0) || IsTimePeriodChanged(srcDataPoints.OleDateTime[i - 1], srcDataPoints.OleDateTime[i]))
                {
                    cumulativeCumVol = cumVol;
                    accumulationCumVol = cumulativeCumVol;
                    accumulationVolume = volume;
                    accumulationCumVolSquared = cumVol * typicalPrice;
                }
                else
                {
                    cumulativeCumVol = cumVol + accumulationCumVol;
                    accumulationCumVol = cumulativeCumVol;
                    accumulationVolume += volume;
                    accumulationCumVolSquared += cumVol * typicalPrice;
                }

                // Worked case: two bars of volume 1 at typical prices 10 and 12 give sums 22 and
                // 244 over volume 2, so VWAP is 11, variance is 244/2 − 121 = 1 and deviation is
                // 1; with NumDevUp 2 the upper band is 13.
                double vwap = cumulativeCumVol / accumulationVolume;
                // Max with 0 stops rounding from producing a slightly negative variance, whose
                // square root would be NaN; a one-bar period gives deviation 0.
                double deviation = Math.Sqrt(Math.Max((accumulationCumVolSquared / accumulationVolume) - (vwap * vwap), 0));
                dstDataPoints.Indicator[i] = vwap;
                dstDataPoints.UpperStandardDeviations[i] = vwap + (deviation * NumDevUp);
                dstDataPoints.LowerStandardDeviations[i] = vwap - (deviation * NumDevDown);
            }
        }

        /// <summary>
        /// Converts both OLE automation dates and reports whether the current bar starts a new
        /// period; WholeChart never resets, and an unknown value is logged and treated as no reset.
        /// </summary>
        private bool IsTimePeriodChanged(double previousPoint, double currentPoint)
        {
            DateTime previousDateTime = DateTime.FromOADate(previousPoint);
            DateTime currentDateTime = DateTime.FromOADate(currentPoint);

            switch (TimePeriod)
            {
                case VwapIntervals.WholeChart:
                    return false;
                // Minute intervals reset when a bar falls in a different clock-aligned block of
                // the given size than the previous bar.
                case VwapIntervals.Min5:
                    // For Min5, bars at 10:03 and 10:06 fall in the 10:00 and 10:05 blocks, so the
                    // sums restart at 10:06.
                    return currentDateTime.Ticks / (TimeSpan.TicksPerMinute * 5) != previousDateTime.Ticks / (TimeSpan.TicksPerMinute * 5);
                case VwapIntervals.Min15:
                    return currentDateTime.Ticks / (TimeSpan.TicksPerMinute * 15) != previousDateTime.Ticks / (TimeSpan.TicksPerMinute * 15);
                case VwapIntervals.Min30:
                    return currentDateTime.Ticks / (TimeSpan.TicksPerMinute * 30) != previousDateTime.Ticks / (TimeSpan.TicksPerMinute * 30);
                case VwapIntervals.Hour:
                    return currentDateTime.Hour != previousDateTime.Hour;
                case VwapIntervals.Day:
                    return currentDateTime.Day != previousDateTime.Day;
                case VwapIntervals.Week:
                    // A week starts at a Monday bar that follows a non-Monday bar, so a Friday bar
                    // then a Monday bar resets, while consecutive Monday bars keep accumulating.
                    return currentDateTime.DayOfWeek == DayOfWeek.Monday && previousDateTime.DayOfWeek != DayOfWeek.Monday;
                case VwapIntervals.Month:
                    return currentDateTime.Month != previousDateTime.Month;
                case VwapIntervals.Year:
                    return currentDateTime.Year != previousDateTime.Year;
                default:
                    logger.Error<VwapIntervals>("Unknown type of TimePeriod: {0} of VwapIntervals", TimePeriod);
                    return false;
            }
        }

        /// <summary>
        /// Zero lookback means every bar, including the first, gets a value.
        /// </summary>
        protected override int IndicatorLookback()
        {
            return 0;
        }
    }
}
