// Stand-in for SciChart, which no registry serves: written from this repository's calls only.
// Axes keep their visible range, zoom it and map values to pixels; drawing does nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Numerics;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Numerics.CoordinateProviders;
using SciChart.Charting.Visuals;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using SciChart.Drawing.Common;

namespace SciChart.Charting.Numerics
{
    using SciChart.Charting.Visuals.Axes;

    public interface ITickProvider
    {
        IList<double> GetMajorTicks(IAxis axis);
        IList<double> GetMinorTicks(IAxis axis);
    }
}

namespace SciChart.Charting.Numerics.CoordinateCalculators
{
    public interface ICoordinateCalculator<T>
    {
        double GetCoordinate(T dataValue);
        T GetDataValue(double pixelCoordinate);
    }

    public interface ICategoryCoordinateCalculator<T> : ICoordinateCalculator<double>
    {
        T TransformIndexToData(int index);
    }

    /// <summary>Maps [min, max] onto [0, size], reversed when flipped.</summary>
    internal class LinearCoordinateCalculator : ICoordinateCalculator<double>
    {
        private readonly double min, max, size;
        private readonly bool flip;

        public LinearCoordinateCalculator(double min, double max, double size, bool flip) { this.min = min; this.max = max; this.size = size; this.flip = flip; }

        public double GetCoordinate(double dataValue)
        {
            double fraction = max == min ? 0 : (dataValue - min) / (max - min);
            return (flip ? 1 - fraction : fraction) * size;
        }

        public double GetDataValue(double pixelCoordinate)
        {
            double fraction = size == 0 ? 0 : pixelCoordinate / size;
            return min + (flip ? 1 - fraction : fraction) * (max - min);
        }
    }

    /// <summary>Category axis: the data value is the point index, whose X value TransformIndexToData gives.</summary>
    internal sealed class CategoryCoordinateCalculator<T> : LinearCoordinateCalculator, ICategoryCoordinateCalculator<T>
    {
        private readonly IList<T> xValues;

        public CategoryCoordinateCalculator(IList<T> xValues, IndexRange range, double size, bool flip) : base(range.Min, range.Max, size, flip) { this.xValues = xValues; }

        public T TransformIndexToData(int index) => xValues.Count == 0 ? default : xValues[Math.Max(0, Math.Min(index, xValues.Count - 1))];
    }
}

namespace SciChart.Charting.Numerics.CoordinateProviders
{
    /// <summary>Ticks and their pixel positions; only the major positions are read.</summary>
    public class TickCoordinates
    {
        /// <summary>
        /// The constructor keeps only the major tick pixel positions and drops the minor ticks, the
        /// major tick values and the minor positions, whereas SciChart's TickCoordinates keeps and
        /// exposes all four arrays.
        /// </summary>
        public TickCoordinates(double[] minorTicks, double[] majorTicks, float[] minorTickCoordinates, float[] majorTickCoordinates)
        {
            MajorTickCoordinates = majorTickCoordinates;
        }

        public float[] MajorTickCoordinates { get; }
    }

    public interface ITickCoordinatesProvider
    {
        TickCoordinates GetTickCoordinates(IList<double> minorTicks, IList<double> majorTicks);
    }
}

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxis
    {
        ISciChartSurface ParentSurface { get; }
        bool IsXAxis { get; }
        bool IsHorizontalAxis { get; }
        bool FlipCoordinates { get; }
        IRange VisibleRange { get; set; }
        double Width { get; }
        double Height { get; }
        Visibility Visibility { get; }
        bool IsValidRange(IRange range);
        bool IsPointWithinBounds(Point point);
        AxisInfo HitTest(Point point);
        void ZoomBy(double minFraction, double maxFraction);
    }

    public class AxisInfo
    {
        public IComparable DataValue { get; set; }
        public string AxisFormattedDataValue { get; set; }
    }

    public class AxisLabelControl : ContentControl { }

    /// <summary>Axes of one direction of a surface; an axis added here learns its surface and direction.</summary>
    public class AxisCollection : ObservableCollection<IAxis>
    {
        private readonly ISciChartSurface surface;
        private readonly bool isXAxes;

        public AxisCollection(ISciChartSurface surface, bool isXAxes) { this.surface = surface; this.isXAxes = isXAxes; }

        protected override void InsertItem(int index, IAxis item)
        {
            if (item is AxisBase axis)
            {
                axis.ParentSurface = surface;
                axis.IsXAxis = isXAxes;
            }
            base.InsertItem(index, item);
        }
    }

    public interface IAxisInteractivityHelper
    {
        IRange ZoomBy(IRange range, double minFraction, double maxFraction);
    }

    /// <summary>Grows a range by fractions of its size at each end (negative fractions shrink it).</summary>
    internal sealed class AxisInteractivityHelper : IAxisInteractivityHelper
    {
        public IRange ZoomBy(IRange range, double minFraction, double maxFraction)
        {
            if (range == null)
                return null;
            var d = range.AsDoubleRange();
            double min = d.Min - minFraction * d.Diff, max = d.Max + maxFraction * d.Diff;
            switch (range)
            {
                case IndexRange _: return new IndexRange((int)Math.Round(min), (int)Math.Round(max));
                case DateRange _: return new DateRange(new DateTime((long)min), new DateTime((long)max));
                default: return new DoubleRange(min, max);
            }
        }
    }

    public abstract class AxisBase : Control, IAxis
    {
        public static readonly DependencyProperty VisibleRangeProperty = Dp.Register<AxisBase, IRange>(nameof(VisibleRange));
        public static readonly DependencyProperty AutoRangeProperty = Dp.Register<AxisBase, AutoRange>(nameof(AutoRange), AutoRange.Once);
        public static readonly DependencyProperty MinorsPerMajorProperty = Dp.Register<AxisBase, int>(nameof(MinorsPerMajor), 5);

        public ISciChartSurface ParentSurface { get; set; }
        public bool IsXAxis { get; set; }
        public virtual bool IsHorizontalAxis => IsXAxis;
        public bool FlipCoordinates { get; set; }
        public Line LineToStyle { get; } = new Line();
        public IRenderSurface2D RenderSurface => ParentSurface?.RenderSurface;
        public ITickProvider TickProvider { get; set; }
        public ITickCoordinatesProvider TickCoordinatesProvider { get; set; }

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public AutoRange AutoRange
        {
            get => (AutoRange)GetValue(AutoRangeProperty);
            set => SetValue(AutoRangeProperty, value);
        }

        public int MinorsPerMajor
        {
            get => (int)GetValue(MinorsPerMajorProperty);
            set => SetValue(MinorsPerMajorProperty, value);
        }

        public bool IsValidRange(IRange range)
        {
            var d = range?.AsDoubleRange();
            return d != null && !double.IsNaN(d.Min) && !double.IsNaN(d.Max) && d.Min <= d.Max;
        }

        public bool IsPointWithinBounds(Point point) => new Rect(RenderSize).Contains(point);

        public AxisInfo HitTest(Point point)
        {
            var calc = GetCurrentCoordinateCalculator();
            if (calc == null)
                return new AxisInfo();
            double value = calc.GetDataValue(IsHorizontalAxis ? point.X : point.Y);
            // The stub formats the value with the current culture's default number format, while
            // SciChart formats it through the axis's label provider.
            return new AxisInfo { DataValue = value, AxisFormattedDataValue = value.ToString(CultureInfo.CurrentCulture) };
        }

        public void ZoomBy(double minFraction, double maxFraction) => ZoomBy(minFraction, maxFraction, TimeSpan.Zero);

        public virtual void ZoomBy(double minFraction, double maxFraction, TimeSpan duration)
        {
            var range = GetCurrentInteractivityHelper().ZoomBy(VisibleRange, minFraction, maxFraction);
            if (IsValidRange(range))
                AnimateVisibleRangeTo(range, duration);
        }

        protected IAxisInteractivityHelper GetCurrentInteractivityHelper() => new AxisInteractivityHelper();

        /// <summary>The stand-in sets no visible range limit, so there is nothing to apply.</summary>
        protected void TryApplyVisibleRangeLimit(IRange range) { }

        /// <summary>Sets the range at once: the stand-in does not animate.</summary>
        public void AnimateVisibleRangeTo(IRange range, TimeSpan duration) => VisibleRange = range;

        public virtual ICoordinateCalculator<double> GetCurrentCoordinateCalculator()
        {
            var range = VisibleRange?.AsDoubleRange();
            return range == null ? null : new LinearCoordinateCalculator(range.Min, range.Max, AxisSize, IsHorizontalAxis == FlipCoordinates);
        }

        /// <summary>Length of the plot area along the axis.</summary>
        protected double AxisSize => IsHorizontalAxis ? RenderSurface?.ActualWidth ?? ActualWidth : RenderSurface?.ActualHeight ?? ActualHeight;

        /// <summary>At most this many major ticks are laid out.</summary>
        protected int GetMaxAutoTicks() => 10;

        /// <summary>Tick layout serves drawing, which the stand-in never does.</summary>
        protected virtual void CalculateDelta() { }

        /// <summary>
        /// Returns null in this stub, unlike SciChart, which returns the axis's tick values and
        /// their pixel positions.
        /// </summary>
        protected virtual TickCoordinates CalculateTicks() => null;

        /// <summary>
        /// Draws nothing in this stub, unlike SciChart, which draws a grid line at each given
        /// coordinate in the given style.
        /// </summary>
        protected virtual void DrawGridLine(IRenderContext2D renderContext, Style gridLineStyle, IEnumerable<float> coordsToDraw) { }
    }

    public class NumericAxis : AxisBase { }

    /// <summary>X axis over point indexes; its values come from the first DateTime data series on the surface.</summary>
    public class CategoryDateTimeAxis : AxisBase
    {
        public override ICoordinateCalculator<double> GetCurrentCoordinateCalculator()
        {
            var xValues = ParentSurface?.RenderableSeries.Select(s => s.DataSeries).OfType<IDataSeries<DateTime, double>>().FirstOrDefault()?.XValues;
            return VisibleRange is IndexRange range && xValues != null
                ? new CategoryCoordinateCalculator<DateTime>(xValues, range, AxisSize, IsHorizontalAxis == FlipCoordinates)
                : null;
        }
    }
}
