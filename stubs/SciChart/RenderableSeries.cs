// Stand-in for SciChart, which no registry serves: written from this repository's calls only.
// Renderable series, point markers, palette providers and the render context; drawing does nothing.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Model.DataSeries.XyData;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Drawing.Common;

namespace SciChart.Drawing.Common
{
    /// <summary>
    /// Series hold a data series, style settings and a point marker; the render context has no
    /// implementation, the drawing methods and helpers have empty bodies, and hit tests always
    /// miss.
    /// </summary>
    public interface IPen2D : System.IDisposable
    {
        Color Color { get; }
        float StrokeThickness { get; }
    }

    public interface IBrush2D : System.IDisposable { }

    /// <summary>What a series or axis draws with; the stand-in has no implementation, as it draws nothing.</summary>
    public interface IRenderContext2D
    {
        IPen2D CreatePen(Color color, bool antiAliasing, float strokeThickness, double opacity, double[] strokeDashArray, PenLineCap strokeEndLineCap);
        IBrush2D CreateBrush(Color color, double opacity);
        IBrush2D CreateBrush(Brush brush, double opacity);
        void DrawLine(IPen2D pen, Point pt1, Point pt2);
        void SetPrimitvesCachingEnabled(bool enabled);
    }

    public interface IRenderSurface2D
    {
        double ActualWidth { get; }
        double ActualHeight { get; }
    }

    public class RenderSurface2D : FrameworkElement, IRenderSurface2D { }
}

namespace SciChart.Drawing.Utility
{
    /// <summary>Named by a using alias in the axes code; none of its members is used.</summary>
    public static class Color { }
}

namespace SciChart.Drawing.DirectX.Context.D3D10
{
    public static class Direct3D10CompatibilityHelper
    {
        /// <summary>The stand-in renders nothing, so it offers no DirectX 10 rendering.</summary>
        public static bool SupportsDirectX10 => false;
    }
}

namespace SciChart.Charting.Model.DataSeries.XyData
{
    public readonly struct SeriesPoint
    {
        public SeriesPoint(int index) { Index = index; }
        public int Index { get; }
    }
}

namespace SciChart.Charting.Visuals.PointMarkers
{
    public interface IPointMarker
    {
        Color Stroke { get; set; }
        double StrokeThickness { get; set; }
        Color Fill { get; set; }
    }

    public abstract class BasePointMarker : IPointMarker
    {
        public Color Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public Color Fill { get; set; }

        /// <summary>
        /// Empty here, where SciChart's markers draw a marker at each centre.
        /// </summary>
        public virtual void Draw(IRenderContext2D context, IEnumerable<Point> centers) { }
    }

    public class EllipsePointMarker : BasePointMarker { }
}

namespace SciChart.Charting.Visuals.PaletteProviders
{
    using SciChart.Charting.Visuals.RenderableSeries;

    public interface IPaletteProvider { }

    public interface IStrokePaletteProvider : IPaletteProvider
    {
        Color? OverrideStrokeColor(IRenderableSeries series, int index, IPointMetadata metadata);
    }

    public interface IFillPaletteProvider : IPaletteProvider
    {
        Brush OverrideFillBrush(IRenderableSeries series, int index, IPointMetadata metadata);
    }
}

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public struct HitTestInfo
    {
        public bool IsHit { get; set; }
        public bool IsWithinDataBounds { get; set; }
        public Point HitTestPoint { get; set; }
    }

    public interface IPointSeries
    {
        int Count { get; }
        SeriesPoint this[int index] { get; }
    }

    public interface IRenderPassData
    {
        bool IsVerticalChart { get; }
        IPointSeries PointSeries { get; }
    }

    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }
        bool AntiAliasing { get; set; }
        bool IsVisible { get; set; }
        bool IsSelected { get; set; }
        Color Stroke { get; set; }
        double StrokeThickness { get; set; }
        HitTestInfo HitTest(Point point, bool interpolate = false);
    }

    public abstract class BaseRenderableSeries : FrameworkElement, IRenderableSeries
    {
        public static readonly DependencyProperty IsSelectedProperty = Dp.Register<BaseRenderableSeries, bool>(nameof(IsSelected));

        public IDataSeries DataSeries { get; set; }
        public bool AntiAliasing { get; set; } = true;
        public new bool IsVisible { get; set; } = true;
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public Color Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public IPaletteProvider PaletteProvider { get; set; }
        public IPointMarker PointMarker { get; set; }

        /// <summary>Data of the pass being drawn; none, as the stand-in draws nothing.</summary>
        protected IRenderPassData CurrentRenderPassData { get; set; }

        /// <summary>Nothing is drawn, so nothing is hit.</summary>
        public virtual HitTestInfo HitTest(Point point, bool interpolate = false) => default;

        protected IPointMarker GetPointMarker() => PointMarker;
        /// <summary>
        /// Empty here, where SciChart's series draw their data in this method.
        /// </summary>
        protected virtual void InternalDraw(IRenderContext2D renderContext, IRenderPassData renderPassData) { }
        protected double GetChartRotationAngle(IRenderPassData renderPassData) => renderPassData.IsVerticalChart ? 90 : 0;
        protected Point TransformPoint(Point point, bool isVerticalChart) => isVerticalChart ? new Point(point.Y, point.X) : point;
    }

    public class FastLineRenderableSeries : BaseRenderableSeries
    {
        public bool IsDigitalLine { get; set; }
    }

    public class FastMountainRenderableSeries : BaseRenderableSeries
    {
        public bool IsDigitalLine { get; set; }
        public Brush Fill { get; set; }
    }

    /// <summary>Columns; the geometry helpers serve drawing, which the stand-in never does.</summary>
    public class FastColumnRenderableSeries : BaseRenderableSeries
    {
        protected double _minColumnWidth;

        public Brush Fill { get; set; }
        public bool UseUniformWidth { get; set; }

        /// <summary>
        /// These return fixed zeros and false, where SciChart computes the width and coordinates
        /// from the points and the render pass.
        /// </summary>
        protected double GetColumnWidth(IPointSeries points, IRenderPassData renderPassData) => 0;
        protected double GetYZeroCoord() => 0;

        protected bool GetColumnCenterTopAndBottom(int index, IRenderPassData renderPassData, int zeroY, out double x, out double top, out double bottom)
        {
            x = top = bottom = 0;
            return false;
        }
    }

    public class FastImpulseRenderableSeries : BaseRenderableSeries
    {
        public FastImpulseRenderableSeries() { PointMarker = new EllipsePointMarker(); }
    }

    public class XyScatterRenderableSeries : BaseRenderableSeries
    {
        public XyScatterRenderableSeries() { PointMarker = new EllipsePointMarker(); }
    }

    public class FastOhlcRenderableSeries : BaseRenderableSeries
    {
        public Color StrokeUp { get; set; }
        public Color StrokeDown { get; set; }
    }

    public class FastCandlestickRenderableSeries : BaseRenderableSeries
    {
        public Color StrokeUp { get; set; }
        public Color StrokeDown { get; set; }
        public Brush FillUp { get; set; }
        public Brush FillDown { get; set; }
    }

    public interface ISeriesDrawingHelper
    {
        void DrawBox(Point topLeft, Point bottomRight, IBrush2D fill, IPen2D stroke, double rotationAngle);
        void DrawLine(Point start, Point end, IPen2D pen);
    }

    public static class SeriesDrawingHelpersFactory
    {
        /// <summary>
        /// Both arguments are ignored; the helper returned draws nothing.
        /// </summary>
        public static ISeriesDrawingHelper GetSeriesDrawingHelper(IRenderContext2D renderContext, IRenderPassData renderPassData) => new DrawingHelper();

        /// <summary>Draws nothing.</summary>
        private sealed class DrawingHelper : ISeriesDrawingHelper
        {
            public void DrawLine(Point start, Point end, IPen2D pen) { }
            public void DrawBox(Point topLeft, Point bottomRight, IBrush2D fill, IPen2D stroke, double rotationAngle) { }
        }
    }
}
