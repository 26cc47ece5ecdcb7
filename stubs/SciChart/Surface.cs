// Stand-in for SciChart, which no registry serves: written from this repository's calls only.
// The surface holds its axes, series, annotations, modifiers and modifier canvas, the overview the surface and series it shows; drawing does nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.HistoryManagers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using SciChart.Drawing.Common;

namespace SciChart.Charting
{
    public enum XyDirection { XDirection, YDirection, XYDirection }

    public enum AutoRange { Once, Always }

    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached("Theme", typeof(string), typeof(ThemeManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetTheme(DependencyObject element, string value) => element.SetValue(ThemeProperty, value);
        public static string GetTheme(DependencyObject element) => (string)element.GetValue(ThemeProperty);
    }
}

namespace SciChart.Charting.HistoryManagers
{
    public sealed record AxisKey(IAxis Axis);

    /// <summary>Zoom history; the stand-in offers no undo of zooms, so it keeps nothing.</summary>
    public class ZoomHistoryManager
    {
        public void SaveLatestRange(AxisKey key, IRange range) { }
    }
}

namespace SciChart.Charting.Visuals
{
    public interface ISciChartSurface
    {
        AxisCollection XAxes { get; }
        AxisCollection YAxes { get; }
        ObservableCollection<IRenderableSeries> RenderableSeries { get; }
        AnnotationCollection Annotations { get; }
        ZoomHistoryManager ZoomHistoryManager { get; }
        UIElement RootGrid { get; }
        ChartModifierSurface ModifierSurface { get; }
        IRenderSurface2D RenderSurface { get; }
    }

    /// <summary>Canvas over the chart on which modifiers place their overlays.</summary>
    public class ChartModifierSurface : Canvas
    {
        public Rect GetBoundsRelativeTo(UIElement relativeTo) =>
            new Rect(relativeTo == null ? new Point() : TranslatePoint(new Point(), relativeTo), RenderSize);
    }

    public class SciChartSurface : ContentControl, ISciChartSurface
    {
        private ChartModifierBase chartModifier;

        public static readonly DependencyProperty AnnotationsProperty = Dp.Register<SciChartSurface, AnnotationCollection>(nameof(Annotations), null,
            (d, e) =>
            {
                if (e.OldValue is AnnotationCollection old) old.ParentSurface = null;
                if (e.NewValue is AnnotationCollection annotations) annotations.ParentSurface = (ISciChartSurface)d;
            });

        public SciChartSurface()
        {
            XAxes = new AxisCollection(this, true);
            YAxes = new AxisCollection(this, false);
            var renderSurface = new RenderSurface2D();
            RenderSurface = renderSurface;
            ModifierSurface = new ChartModifierSurface();
            var grid = new Grid();
            grid.Children.Add(renderSurface);
            grid.Children.Add(ModifierSurface);
            // No key is ever accepted, so every surface is unlicensed and says so.
            grid.Children.Add(new TextBlock { Text = "Unlicensed", Opacity = 0.5, IsHitTestVisible = false });
            RootGrid = grid;
            Content = grid;
            Annotations = new AnnotationCollection();
        }

        /// <summary>Refuses every key, as the real one refuses a key it doesn't accept: the surfaces stay unlicensed.</summary>
        public static void SetRuntimeLicenseKey(string key) =>
            System.Diagnostics.Trace.TraceWarning("SciChart stand-in: the runtime licence key is refused; charts stay unlicensed.");

        public AxisCollection XAxes { get; }
        public AxisCollection YAxes { get; }
        public ObservableCollection<IRenderableSeries> RenderableSeries { get; } = new ObservableCollection<IRenderableSeries>();
        public ZoomHistoryManager ZoomHistoryManager { get; } = new ZoomHistoryManager();
        public UIElement RootGrid { get; }
        public ChartModifierSurface ModifierSurface { get; }
        public IRenderSurface2D RenderSurface { get; }

        public AnnotationCollection Annotations
        {
            get => (AnnotationCollection)GetValue(AnnotationsProperty);
            set => SetValue(AnnotationsProperty, value);
        }

        /// <summary>The surface's modifier, attached to it when set (the previous one is detached); no mouse input is routed to it.</summary>
        public ChartModifierBase ChartModifier
        {
            get => chartModifier;
            set
            {
                if (chartModifier != null) chartModifier.ParentSurface = null;
                chartModifier = value;
                if (value != null) value.ParentSurface = this;
            }
        }
    }

    /// <summary>Overview strip under the main chart: holds the surface it overviews and the series it shows; drawing does nothing.</summary>
    public class SciChartOverview : Control
    {
        public static readonly DependencyProperty ParentSurfaceProperty = Dp.Register<SciChartOverview, ISciChartSurface>(nameof(ParentSurface));
        public static readonly DependencyProperty DataSeriesProperty = Dp.Register<SciChartOverview, IDataSeries>(nameof(DataSeries));

        public ISciChartSurface ParentSurface
        {
            get => (ISciChartSurface)GetValue(ParentSurfaceProperty);
            set => SetValue(ParentSurfaceProperty, value);
        }

        public IDataSeries DataSeries
        {
            get => (IDataSeries)GetValue(DataSeriesProperty);
            set => SetValue(DataSeriesProperty, value);
        }
    }
}
