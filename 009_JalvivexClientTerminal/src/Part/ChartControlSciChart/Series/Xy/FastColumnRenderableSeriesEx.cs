/*
 * Draws a SciChart column series at half the width SciChart computes for the columns. The colours
 * come either from the BarType of each entry in VolumesList or from the usual palette providers.
 * InternalDraw sets up shared pens and primitive caching, then picks DrawAsColumns when the scaled
 * width is over one pixel. Otherwise it picks DrawAsLines, but only when the stroke is visible.
 * DrawAsColumns first packs each drawable point into a reusable buffer, then reads that buffer
 * back to draw boxes. The explicit Loaded event forwards handlers to the element's own Loaded
 * event.
 */
using Jalvivex.ClientApi.Data.NewHistory.Ohlcv;
using Jalvivex.ClientApi.Data.NewHistory.Volumes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using SciChart.Drawing.Common;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy
{
	public class FastColumnRenderableSeriesEx : FastColumnRenderableSeries, IBaseRenderableSeriesEx
	{
		/// <summary>
		/// Halves the computed column width. A 10 px width becomes 5 px, so boxes are drawn only
		/// when the unscaled width exceeds 2 px.
		/// </summary>
		private const double VolumeColumnWidthMultiplier = 0.5;
		/// <summary>
		/// Holds five doubles per point: index, x, top y, bottom y and half width. It is
		/// reallocated only when the point count changes between render passes.
		/// </summary>
		private double[] _precalculatedPoints;

		public IPointMarker ActualPointMarker => GetPointMarker();

		/// <summary>
		/// When true, colours come from the Up and Down fill and stroke properties according to the
		/// bar type, and palette providers are not consulted.
		/// </summary>
		public bool IsColorUnifiedWithBars { get; set; }

		/// <summary>
		/// Indexed by each rendered point's Index, so it must cover every such index whenever
		/// IsColorUnifiedWithBars is true.
		/// </summary>
		public List<VolumeDataPoint> VolumesList { get; set; }

		public Brush UpFill
		{
			get { return (Brush)GetValue(UpFillProperty); }
			set { SetValue(UpFillProperty, value); }
		}

		/// <summary>
		/// default(Brush) is null and default(Color) has zero alpha, so the up and down colours
		/// draw nothing visible until they are set.
		/// </summary>
		public static readonly DependencyProperty UpFillProperty = DependencyProperty.Register(
            "UpFill", typeof(Brush), typeof(FastColumnRenderableSeriesEx), new PropertyMetadata(default(Brush)));

		public Color UpStroke
		{
			get { return (Color)GetValue(UpStrokeProperty); }
			set { SetValue(UpStrokeProperty, value); }
		}

		public static readonly DependencyProperty UpStrokeProperty = DependencyProperty.Register(
            "UpStroke", typeof(Color), typeof(FastColumnRenderableSeriesEx), new PropertyMetadata(default(Color)));

		public Brush DownFill
		{
			get { return (Brush)GetValue(DownFillProperty); }
			set { SetValue(DownFillProperty, value); }
		}

		public static readonly DependencyProperty DownFillProperty = DependencyProperty.Register(
            "DownFill", typeof(Brush), typeof(FastColumnRenderableSeriesEx), new PropertyMetadata(default(Brush)));

		public Color DownStroke
		{
			get { return (Color)GetValue(DownStrokeProperty); }
			set { SetValue(DownStrokeProperty, value); }
		}

		public static readonly DependencyProperty DownStrokeProperty = DependencyProperty.Register(
            "DownStroke", typeof(Color), typeof(FastColumnRenderableSeriesEx), new PropertyMetadata(default(Color)));

	    protected override void InternalDraw(IRenderContext2D renderContext, IRenderPassData renderPassData)
        {
            // Cache of the points we're drawing from the current render pass data
            var points = this.CurrentRenderPassData.PointSeries;
            var count = points.Count;

            // Get the drawing width that takes into account resampling and local scaling to the viewport
            var modified = GetColumnWidth(points, renderPassData) * VolumeColumnWidthMultiplier;
            // Truncated to int because it serves as the baseline y for every column in this pass.
            var zeroY = (int)GetYZeroCoord();

            // Disposing the pen manager at the end of the block releases every pen and brush
            // fetched during the pass, including the per-column colour overrides.
            using (var penManager = new ColumnPenManager(renderContext, this.AntiAliasing, (float)StrokeThickness, this.Opacity))
            {
                var fillBrush = penManager.GetBrush(Fill);

                // Turn rendering caching on. This queues up line draw calls and sends them to the render
                // context in one go. This is a performance boost if we have many draw calls to do.
                renderContext.SetPrimitvesCachingEnabled(true);

                // References to palette providers for dispatching user events when columns are drawn
                var strokePaletteProvider = PaletteProvider as IStrokePaletteProvider;
                var fillPaletteProvider = PaletteProvider as IFillPaletteProvider;

                // The width must be strictly greater than one pixel; exactly 1.0 goes to the line
                // branch.
                if (modified > 1)
                {
                    DrawAsColumns(renderContext, points, count, zeroY, renderPassData, modified, fillBrush,
                        strokePaletteProvider, fillPaletteProvider, penManager);
                }
                else if (StrokeThickness > 0 && Stroke.A != 0)
                {
                    // cannot draw columns as thin
                    DrawAsLines(renderContext, points, count, zeroY, renderPassData, strokePaletteProvider, penManager);
                }

                renderContext.SetPrimitvesCachingEnabled(false);
            }
        }

        /// <summary>
        /// Works in two passes. The first pass converts each point to pixel coordinates and stores
        /// it in _precalculatedPoints, skipping NaN and overflowing points. The second pass reads
        /// back the five-value records and draws one box per record.
        /// </summary>
        private void DrawAsColumns(IRenderContext2D renderContext, IPointSeries points, int setCount, int zeroY,
            IRenderPassData renderPassData, double columnWidthPixels, IBrush2D columnFillBrush,
            IStrokePaletteProvider strokePaletteProvider,
            IFillPaletteProvider fillPaletteProvider, ColumnPenManager penManager)
        {
            var isVerticalChart = renderPassData.IsVerticalChart;
            var rotationAngle = GetChartRotationAngle(renderPassData);
            var strokePen = penManager.GetPen(Stroke);

            var drawingHelper = SeriesDrawingHelpersFactory.GetSeriesDrawingHelper(renderContext, CurrentRenderPassData);

            // Loop through in triples of x, y, y0 and draw a rectangle from
            // x minus to x plus half the column width, y to y0
            double x;
            double y1;
            double y0;
            double columnWidth;

            // 5 doubles per rectangle, including its index
            var polygonCount = points.Count*5;

            int counter = 0;
            if (_precalculatedPoints == null || _precalculatedPoints.Length != polygonCount)
                _precalculatedPoints = new double[polygonCount];

            var strokeBrush = strokePen;
            var fillBrushToUse = columnFillBrush;

            // Stores the scaled width in the inherited _minColumnWidth, which both loops read.
            _minColumnWidth = columnWidthPixels;

            // go through all the points and transform the coordinates
            for (var i = 0; i < setCount; i++)
            {
                // skip NaN's
                if (!GetColumnCenterTopAndBottom(i, renderPassData, zeroY, out x, out y1, out y0))
                    continue;

                // _minColumnWidth is fixed during this loop, so every record stores the same half
                // width.
                var halfColumnWidth = _minColumnWidth*0.5;

                // Skip coordinates outside the range int - prevents issues
                // with rendering  artefacts due to overflow
                if (x + halfColumnWidth > int.MaxValue || y1 > int.MaxValue)
                    continue;

                _precalculatedPoints[counter++] = i;
                _precalculatedPoints[counter++] = x;
                _precalculatedPoints[counter++] = y1;
                _precalculatedPoints[counter++] = y0;
                _precalculatedPoints[counter++] = halfColumnWidth;
            }

            // Used as the shared half width when UseUniformWidth is set. It equals the per-record
            // value stored above.
            columnWidth = _minColumnWidth/2d;

            for (var i = 0; i < counter;)
            {
                // index of the original points collection
                var setNumber = (int) _precalculatedPoints[i++];

                x = _precalculatedPoints[i++];
                y1 = _precalculatedPoints[i++];
                y0 = _precalculatedPoints[i++];
                // The half-width slot is always consumed to keep the five-value stride, even when
                // the uniform width is used instead.
                var cwIndex = i++;

                if (!UseUniformWidth)
                    columnWidth = _precalculatedPoints[cwIndex];

                // Example: x = 100 with a half width of 3 gives x1 = 97 and x2 = 103.
                var x2 = x + columnWidth;
                var x1 = x - columnWidth; 

                // The top-left corner is (x1, y1) and the bottom-right corner is (x2, y0), which
                // makes a box from the value down to the baseline.
                var x3 = x2;
                var y2 = y1;
                var y3 = y0;

                // Transform the coordinates before sending them to the renderContext. This enables Vertical Charts to work
                var tl = TransformPoint(new Point(x1, y2), isVerticalChart);
                var br = TransformPoint(new Point(x3, y3), isVerticalChart);

                var point = points[setNumber];
                // Index into the underlying data series; VolumesList, metadata and the palette
                // providers all use it.
                var i0 = point.Index;

                if (IsColorUnifiedWithBars)
                {
                    // Any bar type other than Up gets the Down colours.
                    if (VolumesList[i0].BarType == BarType.Up)
                    {
                        strokeBrush = penManager.GetPen(UpStroke);
                        fillBrushToUse = penManager.GetBrush(UpFill);
                    }
                    else
                    {
                        strokeBrush = penManager.GetPen(DownStroke);
                        fillBrushToUse = penManager.GetBrush(DownFill);
                    }
                }
                else
                {
                    // Notify user that we're drawing a column, and allow colors to be overridden if they use
                    // a stroke / fill palette provider
                    var metadata = DataSeries.HasMetadata
                        ? DataSeries.Metadata[point.Index]
                        : null;

                    if (strokePaletteProvider != null)
                    {
                        var stroke = strokePaletteProvider.OverrideStrokeColor(this, i0, metadata);
                        // A null override restores the default stroke pen, so an override for one
                        // column does not carry over to the next.
                        strokeBrush = stroke != null ? penManager.GetPen(stroke.Value) : strokePen;
                    }

                    if (fillPaletteProvider != null)
                    {
                        var fill = fillPaletteProvider.OverrideFillBrush(this, i0, metadata);
                        // A null fill override likewise restores the default column brush.
                        fillBrushToUse = fill != null ? penManager.GetBrush(fill) : columnFillBrush;
                    }
                }

                drawingHelper.DrawBox(
                    tl, br,
                    fillBrushToUse,
                    strokeBrush,
                    rotationAngle);
            }
        }

        /// <summary>
        /// Fallback for columns too thin to draw as boxes: it draws one vertical line per point,
        /// from the value to the baseline, using only the stroke.
        /// </summary>
        private void DrawAsLines(
            IRenderContext2D renderContext, IPointSeries points, int setCount, int zeroY,
            IRenderPassData renderPassData, IStrokePaletteProvider strokePaletteProvider,
            ColumnPenManager penManager)
        {
            var strokePen = penManager.GetPen(Stroke);
            // While lines are drawn, the recorded column width is the stroke thickness.
            _minColumnWidth = strokePen.StrokeThickness;

            var isVerticalChart = renderPassData.IsVerticalChart;

            var strokePenToUse = strokePen;
            var drawingHelper = SeriesDrawingHelpersFactory.GetSeriesDrawingHelper(renderContext, CurrentRenderPassData);

            for (var i = 0; i < setCount; i++)
            {
                // Loop through each column
                var point = points[i];
                double x;
                double y1;
                double y0;

                if (!GetColumnCenterTopAndBottom(i, renderPassData, zeroY, out x, out y1, out y0))
                    continue;

                var pointIndex = point.Index;

                // Coordinates are truncated to whole pixels before the line is drawn.
                var xi = (int) x;
                var y1i = (int) y1;
                var y0i = (int) y0;

                var start = TransformPoint(new Point(xi, y1i), isVerticalChart);
                var end = TransformPoint(new Point(xi, y0i), isVerticalChart);

                // Only the stroke is recoloured here; the line path has no fill.
                if (IsColorUnifiedWithBars)
                {
                    if (VolumesList[pointIndex].BarType == BarType.Up)
                    {
                        strokePenToUse = penManager.GetPen(UpStroke);
                    }
                    else
                    {
                        strokePenToUse = penManager.GetPen(DownStroke);
                    }
                }
                else if (strokePaletteProvider != null)
                {
                    // Notify user that we're drawing a column, and allow colors to be overridden if they use
                    // a stroke / fill palette provider
                    var metadata = DataSeries.HasMetadata
                        ? DataSeries.Metadata[pointIndex]
                        : null;
                    var stroke = strokePaletteProvider.OverrideStrokeColor(this, pointIndex, metadata);
                    strokePenToUse = stroke != null ? penManager.GetPen(stroke.Value) : strokePen;
                }

                drawingHelper.DrawLine(start, end, strokePenToUse);
            }
        }

	    /// <summary>
	    /// Exposes the element's Loaded event through IBaseRenderableSeriesEx, so code holding the
	    /// interface can subscribe. XySeriesViewModel.InitPointMarker does this.
	    /// </summary>
	    event RoutedEventHandler IBaseRenderableSeriesEx.Loaded
	    {
	        add { Loaded += value; }
	        remove { Loaded -= value; }
	    }
	}
}
