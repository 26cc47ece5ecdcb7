// Stand-in for SciChart, which no registry serves: written from this repository's calls only.
// Annotations keep their coordinates and flags as dependency properties; drawing does nothing.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals.Axes;

namespace SciChart.Charting.Visuals.Annotations
{
    public enum AnnotationCanvas { AboveChart, BelowChart, YAxis, Background }

    public enum AnnotationCoordinateMode { Absolute, Relative, RelativeX, RelativeY }

    public enum LabelPlacement { Auto, Axis, Bottom, BottomLeft, BottomRight, Left, Right, Top, TopLeft, TopRight }

    public interface IAnnotation
    {
        IComparable X1 { get; set; }
        IComparable X2 { get; set; }
        IComparable Y1 { get; set; }
        IComparable Y2 { get; set; }
        bool IsSelected { get; set; }
        bool IsHidden { get; set; }
        ISciChartSurface ParentSurface { get; set; }
        bool IsAttached { get; }
    }

    /// <summary>Annotation placed by one point.</summary>
    public interface IAnchorPointAnnotation : IAnnotation { }

    /// <summary>Annotations of a surface; an annotation added here is attached to the surface.</summary>
    public class AnnotationCollection : ObservableCollection<IAnnotation>
    {
        private ISciChartSurface parentSurface;

        public ISciChartSurface ParentSurface
        {
            get => parentSurface;
            set
            {
                parentSurface = value;
                foreach (var annotation in this)
                    annotation.ParentSurface = value;
            }
        }

        protected override void InsertItem(int index, IAnnotation item)
        {
            item.ParentSurface = parentSurface;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, IAnnotation item)
        {
            this[index].ParentSurface = null;
            item.ParentSurface = parentSurface;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].ParentSurface = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var annotation in this)
                annotation.ParentSurface = null;
            base.ClearItems();
        }
    }

    public abstract class AnnotationBase : ContentControl, IAnnotation
    {
        public static readonly DependencyProperty X1Property = Dp.Register<AnnotationBase, IComparable>(nameof(X1));
        public static readonly DependencyProperty X2Property = Dp.Register<AnnotationBase, IComparable>(nameof(X2));
        public static readonly DependencyProperty Y1Property = Dp.Register<AnnotationBase, IComparable>(nameof(Y1));
        public static readonly DependencyProperty Y2Property = Dp.Register<AnnotationBase, IComparable>(nameof(Y2));
        public static readonly DependencyProperty IsHiddenProperty = Dp.Register<AnnotationBase, bool>(nameof(IsHidden));
        public static readonly DependencyProperty IsEditableProperty = Dp.Register<AnnotationBase, bool>(nameof(IsEditable));
        public static readonly DependencyProperty IsSelectedProperty = Dp.Register<AnnotationBase, bool>(nameof(IsSelected));
        public static readonly DependencyProperty AnnotationCanvasProperty = Dp.Register<AnnotationBase, AnnotationCanvas>(nameof(AnnotationCanvas));
        public static readonly DependencyProperty CoordinateModeProperty = Dp.Register<AnnotationBase, AnnotationCoordinateMode>(nameof(CoordinateMode));

        public IComparable X1 { get => (IComparable)GetValue(X1Property); set => SetValue(X1Property, value); }
        public IComparable X2 { get => (IComparable)GetValue(X2Property); set => SetValue(X2Property, value); }
        public IComparable Y1 { get => (IComparable)GetValue(Y1Property); set => SetValue(Y1Property, value); }
        public IComparable Y2 { get => (IComparable)GetValue(Y2Property); set => SetValue(Y2Property, value); }
        public bool IsHidden { get => (bool)GetValue(IsHiddenProperty); set => SetValue(IsHiddenProperty, value); }
        public bool IsEditable { get => (bool)GetValue(IsEditableProperty); set => SetValue(IsEditableProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public AnnotationCanvas AnnotationCanvas { get => (AnnotationCanvas)GetValue(AnnotationCanvasProperty); set => SetValue(AnnotationCanvasProperty, value); }
        public AnnotationCoordinateMode CoordinateMode { get => (AnnotationCoordinateMode)GetValue(CoordinateModeProperty); set => SetValue(CoordinateModeProperty, value); }

        public string XAxisId { get; set; } = "DefaultAxisId";
        public string YAxisId { get; set; } = "DefaultAxisId";

        /// <summary>Raised when the user starts and ends dragging the annotation; the stand-in routes no mouse input.</summary>
        public event EventHandler DragStarted { add { } remove { } }
        /// <summary>
        /// Both events discard their handlers, so a handler added here is never called, unlike
        /// SciChart, which raises them when the user drags an annotation.
        /// </summary>
        public event EventHandler DragEnded { add { } remove { } }
        public ISciChartSurface ParentSurface { get; set; }
        public bool IsAttached => ParentSurface != null;

        /// <summary>Places the annotation between two pixel points of its surface (absolute coordinates).</summary>
        public virtual void UpdatePosition(Point point1, Point point2)
        {
            var xCalc = ParentSurface?.XAxes.OfType<AxisBase>().FirstOrDefault()?.GetCurrentCoordinateCalculator();
            var yCalc = ParentSurface?.YAxes.OfType<AxisBase>().FirstOrDefault()?.GetCurrentCoordinateCalculator();
            if (xCalc == null || yCalc == null)
                return;
            IComparable X(double px) => xCalc is ICategoryCoordinateCalculator<DateTime> ? (int)Math.Round(xCalc.GetDataValue(px)) : xCalc.GetDataValue(px);
            X1 = X(point1.X);
            X2 = X(point2.X);
            Y1 = yCalc.GetDataValue(point1.Y);
            Y2 = yCalc.GetDataValue(point2.Y);
        }
    }

    public class CustomAnnotation : AnnotationBase, IAnchorPointAnnotation { }

    public class AxisMarkerAnnotation : AnnotationBase, IAnchorPointAnnotation { }

    public class BoxAnnotation : AnnotationBase
    {
        public static readonly DependencyProperty CornerRadiusProperty = Dp.Register<BoxAnnotation, CornerRadius>(nameof(CornerRadius));

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public abstract class LineAnnotationBase : AnnotationBase
    {
        public static readonly DependencyProperty StrokeProperty = Dp.Register<LineAnnotationBase, Brush>(nameof(Stroke));
        public static readonly DependencyProperty StrokeThicknessProperty = Dp.Register<LineAnnotationBase, double>(nameof(StrokeThickness), 1.0);

        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }

    public class LineAnnotation : LineAnnotationBase { }

    public class LineArrowAnnotation : LineAnnotationBase { }

    /// <summary>Line with labels: showing the label adds one to AnnotationLabels, hiding it removes them.</summary>
    public abstract class LineAnnotationWithLabelsBase : LineAnnotationBase
    {
        public static readonly DependencyProperty ShowLabelProperty = Dp.Register<LineAnnotationWithLabelsBase, bool>(nameof(ShowLabel), false,
            (d, e) =>
            {
                var labels = ((LineAnnotationWithLabelsBase)d).AnnotationLabels;
                if (!(bool)e.NewValue)
                    labels.Clear();
                else if (labels.Count == 0)
                    labels.Add(new AnnotationLabel());
            });

        public static readonly DependencyProperty LabelPlacementProperty = Dp.Register<LineAnnotationWithLabelsBase, LabelPlacement>(nameof(LabelPlacement));

        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
        public LabelPlacement LabelPlacement { get => (LabelPlacement)GetValue(LabelPlacementProperty); set => SetValue(LabelPlacementProperty, value); }
        public ObservableCollection<AnnotationLabel> AnnotationLabels { get; } = new ObservableCollection<AnnotationLabel>();

        /// <summary>The line's Y value as text.</summary>
        protected string FormattedLabel => Y1 is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : Y1?.ToString();
    }

    public class HorizontalLineAnnotation : LineAnnotationWithLabelsBase { }

    public class VerticalLineAnnotation : LineAnnotationWithLabelsBase { }

    public class AnnotationLabel : Control
    {
        public static readonly DependencyProperty AxisLabelStyleProperty = Dp.Register<AnnotationLabel, Style>(nameof(AxisLabelStyle));

        public Style AxisLabelStyle { get => (Style)GetValue(AxisLabelStyleProperty); set => SetValue(AxisLabelStyleProperty, value); }
    }
}
