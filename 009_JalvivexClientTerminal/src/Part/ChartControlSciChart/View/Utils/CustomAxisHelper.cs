using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using SciChart.Charting;
using SciChart.Drawing.Common;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    /// <summary>
    /// Grid lines of the custom axes: a pen from the styled helper line and one line across the
    /// plot per tick coordinate.
    /// </summary>
    public static class CustomAxisHelper
    {
        /// <summary>
        /// A pen from the line's solid stroke, or null when the stroke is not a solid colour.
        /// Anti-aliasing is off for lines snapped to device pixels.
        /// </summary>
        public static IPen2D GetStyledPen(IRenderContext2D renderContext, Line line, bool snapsToDevicePixels)
        {
            return line.Stroke is SolidColorBrush brush
                ? renderContext.CreatePen(brush.Color, !snapsToDevicePixels, (float)line.StrokeThickness, line.Opacity, line.StrokeDashArray?.ToArray(), line.StrokeDashCap)
                : null;
        }

        /// <summary>
        /// An X-direction tick gives a vertical line at its coordinate, a Y-direction tick a
        /// horizontal one.
        /// </summary>
        public static void DrawGridLine(IRenderSurface2D renderSurface, IRenderContext2D renderContext, IPen2D pen, XyDirection direction, float coord)
        {
            if (direction == XyDirection.XDirection)
                renderContext.DrawLine(pen, new Point(coord, 0), new Point(coord, renderSurface.ActualHeight));
            else
                renderContext.DrawLine(pen, new Point(0, coord), new Point(renderSurface.ActualWidth, coord));
        }
    }
}
