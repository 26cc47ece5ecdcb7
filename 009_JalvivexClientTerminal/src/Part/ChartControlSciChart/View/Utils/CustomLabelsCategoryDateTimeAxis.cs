/*
 * Date-time category axis that picks its own major tick positions and label values instead of
 * using a tick provider, and allows no minor ticks. CalculateTicks samples the visible index range
 * at a step of at least one point, and each sample becomes a PointData of calendar buckets. For
 * each of 15 minute/hour rule sets, CalculateMajorTicks places ticks on samples next to the
 * coarsest time boundary, and the rule set giving the most ticks wins. The samples are kept in
 * instance fields so the later rule-set passes reuse them. RoundNextValue snaps a label to the
 * start of its day, month or year when such a boundary was crossed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using SciChart.Charting;
using SciChart.Charting.HistoryManagers;
using SciChart.Charting.Model;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Numerics.CoordinateProviders;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using SciChart.Drawing.Common;
using Color = SciChart.Drawing.Utility.Color;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils {
    // класс с немного другой логикой расчета значения подписей на оси

    public class CustomLabelsCategoryDateTimeAxis : CategoryDateTimeAxis {
        /// <summary>
        /// Shared by every PointData for week numbers, which use the FirstDay rule with the current
        /// culture's first day of week.
        /// </summary>
        private static readonly GregorianCalendar calendar = new GregorianCalendar();

        private static void ThrowNoMinorsSupported() {
            throw new NotSupportedException(
                typeof(CustomLabelsCategoryDateTimeAxis).Name + " currently doesn't support minor ticks.");
        }

        /// <summary>
        /// Registered for MinorsPerMajor in the static constructor, so any new value other than 2
        /// throws when it is assigned, before ticks are ever computed.
        /// </summary>
        private static void MinorsPerMajorPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
            var value = (int) dependencyPropertyChangedEventArgs.NewValue;
            if (value != 2) ThrowNoMinorsSupported();
        }

        /// <summary>
        /// The helper computes the new range from the fractions, and the range limit is applied to
        /// it. The result is set at once for a zero duration and animated otherwise, then recorded
        /// in the zoom history. Nothing changes when there is no helper or visible range, when
        /// AutoRange is Always, or when the result is invalid or equal to the current range.
        /// </summary>
        public override void ZoomBy(double minFraction, double maxFraction, TimeSpan duration) {
            var interactivityHelper = GetCurrentInteractivityHelper();
            if (interactivityHelper == null || VisibleRange == null) {
                return;
            }
            // Zoom using calculations
            var anim = interactivityHelper.ZoomBy(VisibleRange, minFraction, maxFraction);

            // Apply limit
            TryApplyVisibleRangeLimit(anim);

            // If AutoRange = Always or anim is now invalid, return
            if (AutoRange == AutoRange.Always || !IsValidRange(anim) || anim == null || anim.Equals(VisibleRange)) return;
            if (duration.IsZero()) VisibleRange = anim;
            else AnimateVisibleRangeTo(anim, duration);

            // The null-conditional calls skip saving when there is no parent surface or zoom
            // history manager.
            ParentSurface?.ZoomHistoryManager?.SaveLatestRange(new AxisKey(this), anim);
        }

        /// <summary>
        /// Grid lines use the given style plus this axis's theme, and the pen is disposed after the
        /// last line is drawn.
        /// </summary>
        protected override void DrawGridLine(IRenderContext2D renderContext, Style gridLineStyle,
            IEnumerable<float> coordsToDraw) {
            // Holds an XyDirection, X for a horizontal axis and Y otherwise, which is passed with
            // every coordinate.
            var isHorizontalAxis = IsHorizontalAxis ? XyDirection.XDirection : XyDirection.YDirection;

            LineToStyle.Style = gridLineStyle;
            ThemeManager.SetTheme(LineToStyle, ThemeManager.GetTheme(this));
            using (var gridLinePen = CustomAxisHelper.GetStyledPen(renderContext, LineToStyle,
                LineToStyle.SnapsToDevicePixels)) {
                // A null or fully transparent pen would draw nothing, so every line is skipped.
                if (gridLinePen == null || gridLinePen.Color.A == 0) return;

                foreach (var coord in coordsToDraw)
                    CustomAxisHelper.DrawGridLine(RenderSurface, renderContext, gridLinePen, isHorizontalAxis, coord);
            }
        }

        /// <summary>
        /// Returns major ticks only, and minor values and coordinates are empty arrays. Empty ticks
        /// come back when the current calculator is not a date-time category calculator. Each
        /// chosen coordinate is rounded and then moved half a pixel, so 37.2 becomes 37.5.
        /// </summary>
        protected override TickCoordinates CalculateTicks() {
            if (MinorsPerMajor != 2) ThrowNoMinorsSupported();
            var coordCalc = GetCurrentCoordinateCalculator() as ICategoryCoordinateCalculator<DateTime>;
            if (coordCalc == null)
                return SciChartInternal.CreateTickCoordinates(new double[0], new double[0], new float[0], new float[0]);

            var visibleRange = VisibleRange.AsDoubleRange();
            var maxTicks = GetMaxAutoTicks();
            // The minimum index distance between major ticks. For example, a visible range of
            // 0..600 with 8 max ticks gives 75.
            var majorTickStep = visibleRange.Diff / maxTicks;

            // Index units per pixel, held at 1 or more so no point is sampled twice and
            // CalculateMajorTicks' argument check passes. For example, 3000 points over 600 pixels
            // gives 5, so every fifth point is sampled.
            var pixPerPoint = Math.Max(1.0, visibleRange.Diff / ActualWidth);

            float[] bestMajorCoords = null;
            double[] bestMajorCoordsInValues = null;

            // Each rule set yields its own layout and the one with the most ticks is kept. Because
            // the comparison is strict, the earlier set wins a tie.
            foreach (var ruleRatingCalculator in allRuleRatingCalculators) {
                float[] majorCoords;
                double[] majorCoordsInValues;
                // Only the first pass builds samples, and the remaining rule sets find the same
                // range and step and reuse them.
                CalculateMajorTicks((IndexRange) VisibleRange, majorTickStep, ruleRatingCalculator, coordCalc,
                    pixPerPoint, out majorCoords, out majorCoordsInValues);
                if (bestMajorCoords == null || bestMajorCoords.Length < majorCoords.Length) {
                    bestMajorCoords = majorCoords;
                    bestMajorCoordsInValues = majorCoordsInValues;
                }
            }

            // смещает подписи в перед
            if (bestMajorCoords != null)
                for (var i = 0; i < bestMajorCoords.Length; i++)
                    bestMajorCoords[i] = (float) (Math.Round(bestMajorCoords[i]) + 0.5);

            var minorTicksCoords = new float[0];
            return SciChartInternal.CreateTickCoordinates(new double[0], bestMajorCoordsInValues, minorTicksCoords,
                bestMajorCoords);
        }


        /// <summary>
        /// Bucket sizes a rule set may combine. Min1 heads every minute chain but adds no check,
        /// since GetNextPointRating tests equal minutes itself.
        /// </summary>
        private enum RankingRule {
            Min1,
            Min2,
            Min5,
            Min10,
            Min15,
            Min20,
            Min30,
            Hour1,
            Hour2,
            Hour3,
            Hour4,
            Hour6,
            Hour12
        }

        /// <summary>
        /// Ordered from finest to coarsest, and CalculateMajorTicks compares ratings with &lt;, so
        /// a later member means a coarser boundary lies between two samples. NotCalculated is
        /// lowest and means one check did not match.
        /// </summary>
        private enum Rating {
            NotCalculated,
            Min1,
            Min2,
            Min5,
            Min10,
            Min15,
            Min20,
            Min30,
            Hour1,
            Hour2,
            Hour3,
            Hour4,
            Hour6,
            Hour12,
            Day,
            WeekOfYear,
            Month,
            Year,
            Era
        }

        /// <summary>
        /// Calendar fields of one sample, computed once so each rating check is a plain field
        /// comparison. Index is the sample's category index, from which the tick coordinate is
        /// taken.
        /// </summary>
        private struct PointData {
            public readonly DateTime Source;
            public readonly ushort Year;
            public readonly byte Month;
            public readonly byte WeekOfYear;
            public readonly byte Day;
            public readonly byte Hour;
            public readonly byte Hour2;
            public readonly byte Hour3;
            public readonly byte Hour4;
            public readonly byte Hour6;
            public readonly bool Hour12;
            public readonly byte Minute;
            public readonly byte Minute2;
            public readonly byte Minute5;
            public readonly byte Minute10;
            public readonly byte Minute15;
            public readonly byte Minute20;
            public readonly byte Minute30;
            public readonly int Index;

            public PointData(DateTime source, int index) {
                Source = source;
                Index = index;
                // Minute and Hour are taken from the tick count at 10,000 ticks per millisecond,
                // giving minute of hour and hour of day.
                long totalMinutes = source.Ticks / 10000L / 1000L / 60L;
                Minute = (byte) (totalMinutes % 60L);
                long totalHours = totalMinutes / 60L;
                Hour = (byte) (totalHours % 24L);
                Year = (ushort) source.Year;
                Month = (byte) source.Month;
                WeekOfYear = (byte) calendar.GetWeekOfYear(source, CalendarWeekRule.FirstDay,
                    CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
                Day = (byte) source.Day;
                // Each HourN or MinuteN field numbers the N-wide bucket the value falls in,
                // derived from a finer bucket by halving or dividing. At 14:37 this gives Hour2=7,
                // Hour3=4, Hour4=3, Hour6=2, Hour12=true, Minute5=7, Minute10=3, Minute15=2,
                // Minute20=1 and Minute30=1.
                Hour2 = (byte) (Hour >> 1);
                Hour3 = (byte) (Hour / 3);
                Hour4 = (byte) (Hour2 >> 1);
                Hour6 = (byte) (Hour3 >> 1);
                Hour12 = (Hour6 >> 1) == 1;
                Minute2 = (byte) (Minute >> 1);
                Minute5 = (byte) (Minute / 5);
                Minute10 = (byte) (Minute5 >> 1);
                Minute15 = (byte) (Minute5 / 3);
                Minute20 = (byte) (Minute10 >> 1);
                Minute30 = (byte) (Minute15 >> 1);
            }
        }

        /// <summary>
        /// Minute chains in which each size is a multiple of the one before, so the buckets nest.
        /// </summary>
        private static readonly RankingRule[][] minuteRuleOrderedSets = new RankingRule[][] {
            new[] {
                RankingRule.Min1, RankingRule.Min5, RankingRule.Min15, RankingRule.Min30
            },
            new[] {
                RankingRule.Min1, RankingRule.Min5, RankingRule.Min10, RankingRule.Min30
            },
            new[] {
                RankingRule.Min1, RankingRule.Min5, RankingRule.Min10, RankingRule.Min20
            },
            new[] {
                RankingRule.Min1, RankingRule.Min2, RankingRule.Min10, RankingRule.Min30
            },
            new[] {
                RankingRule.Min1, RankingRule.Min2, RankingRule.Min10, RankingRule.Min20
            },
        };

        /// <summary>
        /// Hour chains in the same nested form, and each one is paired with every minute chain.
        /// </summary>
        private static readonly RankingRule[][] hourRuleOrderedSets = new RankingRule[][] {
            new[] {
                RankingRule.Hour1, RankingRule.Hour3, RankingRule.Hour6, RankingRule.Hour12
            },
            new[] {
                RankingRule.Hour1, RankingRule.Hour2, RankingRule.Hour6, RankingRule.Hour12
            },
            new[] {
                RankingRule.Hour1, RankingRule.Hour2, RankingRule.Hour4, RankingRule.Hour12
            },
        };

        /// <summary>
        /// Returns its bucket's rating when both points share that bucket, otherwise NotCalculated.
        /// </summary>
        private delegate Rating CalculateRatingDelegate(PointData currentValue, PointData nextValue);

        /// <summary>
        /// The static constructor fills this with 5 × 3 = 15 check arrays, and the capacity leaves
        /// room for one more.
        /// </summary>
        private static readonly List<CalculateRatingDelegate[]> allRuleRatingCalculators =
            new List<CalculateRatingDelegate[]>(minuteRuleOrderedSets.Length * hourRuleOrderedSets.Length + 1);

        /// <summary>
        /// Each array holds the minute checks and then the hour checks, finest first, because
        /// GetNextPointRating takes the first match. Min1 has no case, so every array ends up with
        /// 3 minute checks and 4 hour checks.
        /// </summary>
        static CustomLabelsCategoryDateTimeAxis() {
            foreach (var minuteRules in minuteRuleOrderedSets) {
                foreach (var hourRules in hourRuleOrderedSets) {
                    var ratingCalculators = new List<CalculateRatingDelegate>();
                    foreach (var minuteRule in minuteRules) {
                        switch (minuteRule) {
                            case RankingRule.Min2:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Minute2 == nextValue.Minute2 ? Rating.Min2 : Rating.NotCalculated);
                                break;
                            case RankingRule.Min5:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Minute5 == nextValue.Minute5 ? Rating.Min5 : Rating.NotCalculated);
                                break;
                            case RankingRule.Min10:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Minute10 == nextValue.Minute10 ? Rating.Min10 : Rating.NotCalculated);
                                break;
                            case RankingRule.Min15:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Minute15 == nextValue.Minute15 ? Rating.Min15 : Rating.NotCalculated);
                                break;
                            case RankingRule.Min20:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Minute20 == nextValue.Minute20 ? Rating.Min20 : Rating.NotCalculated);
                                break;
                            case RankingRule.Min30:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Minute30 == nextValue.Minute30 ? Rating.Min30 : Rating.NotCalculated);
                                break;
                        }
                    }

                    foreach (var hourRule in hourRules) {
                        switch (hourRule) {
                            case RankingRule.Hour1:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Hour == nextValue.Hour ? Rating.Hour1 : Rating.NotCalculated);
                                break;
                            case RankingRule.Hour2:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Hour2 == nextValue.Hour2 ? Rating.Hour2 : Rating.NotCalculated);
                                break;
                            case RankingRule.Hour3:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Hour3 == nextValue.Hour3 ? Rating.Hour3 : Rating.NotCalculated);
                                break;
                            case RankingRule.Hour4:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Hour4 == nextValue.Hour4 ? Rating.Hour4 : Rating.NotCalculated);
                                break;
                            case RankingRule.Hour6:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Hour6 == nextValue.Hour6 ? Rating.Hour6 : Rating.NotCalculated);
                                break;
                            case RankingRule.Hour12:
                                ratingCalculators.Add((currentValue, nextValue) =>
                                    currentValue.Hour12 == nextValue.Hour12 ? Rating.Hour12 : Rating.NotCalculated);
                                break;
                        }
                    }

                    allRuleRatingCalculators.Add(ratingCalculators.ToArray());
                }
            }

            // Default 2 matches the check in CalculateTicks; any value other than 2 throws as
            // soon as it is set.
            MinorsPerMajorProperty.OverrideMetadata(typeof(CustomLabelsCategoryDateTimeAxis),
                new PropertyMetadata(2, MinorsPerMajorPropertyChangedCallback));
        }

        /// <summary>
        /// Samples and inputs from the last CalculateMajorTicks call, compared on the next call to
        /// decide whether the samples can be reused.
        /// </summary>
        private PointData[] lastPointDataCache;
        private int lastRangeMin;
        private int lastRangeMax;
        private double lastPointsPerPixel;
        private ICategoryCoordinateCalculator<DateTime> lastCoordCalc;

        /// <summary>
        /// Places ticks for one rule set by walking consecutive sample pairs. A new tick opens once
        /// a sample is at least majorDelta indices past the last tick, and until then the current
        /// tick moves to any sample with a strictly higher rating.
        /// </summary>
        private void CalculateMajorTicks(IndexRange visibleRange, double majorDelta,
            ICollection<CalculateRatingDelegate> ruleRatingCalculators, ICategoryCoordinateCalculator<DateTime> coordCalc,
            double pointsPerPixel, out float[] majorTickCoords, out double[] majorTickValues) {
            if (pointsPerPixel < 1.0) throw new ArgumentOutOfRangeException("pointsPerPixel", pointsPerPixel, "Value can't be less than 1.0");
            // Only a capacity estimate with 50% headroom, and the lists grow if more ticks are
            // placed.
            int maxMajors = (int)(visibleRange.Diff / Math.Max(majorDelta, 1.0) * 1.5);
            var majorTickIndices = new List<int>(maxMajors);
            var majorTickValuesList = new List<DateTime>(maxMajors);

            PointData[] pointDataCache;
            // The sampled points are rebuilt only when the coordinate calculator, the index range
            // or the sampling step changes. Otherwise the samples from the last call are reused
            // for every rule set.
            if (lastPointDataCache == null || lastCoordCalc != coordCalc ||
                lastRangeMin != visibleRange.Min || lastRangeMax != visibleRange.Max ||
                Math.Abs(lastPointsPerPixel - pointsPerPixel) > 0.001) {
                // For example, Min 0, Max 10 and a step of 2.5 give a size of 5.
                int maxCacheSize = (int) (Math.Floor((visibleRange.Max - visibleRange.Min)/pointsPerPixel) + 1);
                pointDataCache = new PointData[maxCacheSize];

                int currentIndex = 0;
                double currentIndexFloat = visibleRange.Min;
                int i = (int) currentIndexFloat;
                // The float position grows by pointsPerPixel and is truncated to an index, so the
                // example above samples 0, 2, 5, 7 and 10. The 0.0001 slack keeps Max when the
                // position lands on it, and the size check stops rounding overruns.
                while (currentIndexFloat - 0.0001 < visibleRange.Max) {
                    if (currentIndex >= maxCacheSize) break;
                    pointDataCache[currentIndex++] = new PointData(coordCalc.TransformIndexToData(i), i);
                    i = (int)(currentIndexFloat += pointsPerPixel);
                }
            } else {
                pointDataCache = lastPointDataCache;
            }

            int bestMajorIndex = -1;

            int lastMajorIndex = -1;
            Rating bestRating = Rating.NotCalculated;

            // The first sample serves only as the previous point and never becomes a tick.
            PointData prevPoint = pointDataCache[0];
            for (int i = 1; i < pointDataCache.Length; i++) {
                PointData nextPoint = pointDataCache[i];

                Rating newRating = GetNextPointRating(prevPoint, nextPoint, ruleRatingCalculators);

                // For example, with majorDelta 75 and the last tick at index 100, a sample at 175
                // opens the next tick.
                if (lastMajorIndex == -1 || (nextPoint.Index - lastMajorIndex) >= majorDelta) {
                    majorTickIndices.Add(nextPoint.Index);
                    majorTickValuesList.Add(RoundNextValue(nextPoint, newRating));
                    bestMajorIndex++;
                    bestRating = newRating;
                    lastMajorIndex = nextPoint.Index;
                }
                else if (bestRating < newRating) {
                    // lastMajorIndex moves with the replaced tick, so the next window counts from
                    // the moved tick, while equal ratings keep the earlier sample.
                    majorTickIndices[bestMajorIndex] = nextPoint.Index;
                    majorTickValuesList[bestMajorIndex] = RoundNextValue(nextPoint, newRating);
                    bestRating = newRating;
                    lastMajorIndex = nextPoint.Index;
                }
                prevPoint = nextPoint;
            }

            // Coordinates come from the sample index while values are the rounded times, so a
            // label can read a little earlier than its sample's time.
            majorTickCoords = new float[majorTickIndices.Count];
            var coordIndex = 0;
            for (int i = 0; i < majorTickIndices.Count; i++)
                majorTickCoords[coordIndex++] = (float) coordCalc.GetCoordinate(majorTickIndices[i]);

            majorTickValues = new double[majorTickValuesList.Count];
            for (int i = 0; i < majorTickValuesList.Count; i++)
                majorTickValues[i] = SciChartInternal.ToDouble(majorTickValuesList[i]);

            // Recorded last so the next call, usually the next rule set in the same
            // CalculateTicks, reuses these samples.
            lastRangeMin = visibleRange.Min;
            lastRangeMax = visibleRange.Max;
            lastPointsPerPixel = pointsPerPixel;
            lastPointDataCache = pointDataCache;
            lastCoordCalc = coordCalc;
        }

        /// <summary>
        /// WeekOfYear and Month ratings (new day) give the date at midnight, Year (new month) gives
        /// the first of the month, and Era (new year) gives January 1. Finer ratings, including
        /// Day, keep the exact time. A sample at 00:05 whose predecessor lies in the previous month
        /// of the same year is labelled with the first of its month at 00:00.
        /// </summary>
        private DateTime RoundNextValue(PointData nextValue, Rating nextValueRating) {
            switch (nextValueRating) {
                case Rating.WeekOfYear:
                    return new DateTime(nextValue.Year, nextValue.Month, nextValue.Day);
                case Rating.Month:
                    return new DateTime(nextValue.Year, nextValue.Month, nextValue.Day);
                case Rating.Year:
                    return new DateTime(nextValue.Year, nextValue.Month, 1);
                case Rating.Era:
                    return new DateTime(nextValue.Year, 1, 1);
                default:
                    return nextValue.Source;
            }
        }

        /// <summary>
        /// Returns the finest level at which both points still agree. Equal minute of hour gives
        /// Min1, then the set's checks run in order, then day, week, month and year. Under the
        /// 5/15/30 and 1/3/6/12 chains, 09:58 then 10:03 differ in every minute bucket and in the
        /// hour but share Hour3 = 3, so the result is Hour3.
        /// </summary>
        private static Rating GetNextPointRating(PointData currentValue, PointData nextValue,
            IEnumerable<CalculateRatingDelegate> ruleRatingCalculators) {
            if (currentValue.Minute == nextValue.Minute) return Rating.Min1;
            foreach (var calc in ruleRatingCalculators) {
                var res = calc.Invoke(currentValue, nextValue);
                if (res != Rating.NotCalculated) return res;
            }

            if (currentValue.Day == nextValue.Day) return Rating.Day;
            if (currentValue.WeekOfYear == nextValue.WeekOfYear) return Rating.WeekOfYear;
            if (currentValue.Month == nextValue.Month) return Rating.Month;
            if (currentValue.Year == nextValue.Year) return Rating.Year;
            return Rating.Era;
        }

        private static class SciChartInternal {
            public static TickCoordinates CreateTickCoordinates(double[] minorTicks, double[] majorTicks,
                float[] minorCoords, float[] majorCoords) {
                return new TickCoordinates(minorTicks, majorTicks, minorCoords, majorCoords);
            }

            public static double ToDouble(IComparable c) {
                return c.ToDouble();
            }
        }
    }
}
