/*
 * Numeric axis that keeps the tick provider's ticks but moves each major tick coordinate to a
 * half-pixel position, and draws grid lines through CustomAxisHelper with a themed pen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SciChart.Charting;
using SciChart.Charting.Visuals.Axes;
using SciChart.Drawing.Common;
using Color = SciChart.Drawing.Utility.Color;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils {
    public class CustomNumericAxis : NumericAxis {
        /// <summary>
        /// Grid lines use the given style with this axis's theme. A null or fully transparent pen
        /// skips all drawing, and the pen is disposed after the last line.
        /// </summary>
        protected override void DrawGridLine(
            IRenderContext2D renderContext,
            Style gridLineStyle,
            IEnumerable<float> coordsToDraw) {

            var majorDirection = IsHorizontalAxis ? XyDirection.XDirection : XyDirection.YDirection;
            LineToStyle.Style = gridLineStyle;
            ThemeManager.SetTheme(LineToStyle, ThemeManager.GetTheme(this));
            using (var pen = CustomAxisHelper.GetStyledPen(renderContext, LineToStyle, LineToStyle.SnapsToDevicePixels)) {
                if (pen == null || pen.Color.A == 0) return;

                foreach (var coord in coordsToDraw)
                    CustomAxisHelper.DrawGridLine(RenderSurface, renderContext, pen, majorDirection, coord);
            }
        }

        protected override SciChart.Charting.Numerics.CoordinateProviders.TickCoordinates CalculateTicks() {
            CalculateDelta();
            // A missing TickProvider throws ArgumentNullException before any ticks are requested.
            if (TickProvider == null)
                throw new ArgumentNullException("TickProvider",
                    string.Format("The Argument {0} cannot be null", "TickProvider"));
            IList<double> numList = TickProvider.GetMajorTicks(this);
            IList<double> minorTicks = TickProvider.GetMinorTicks(this);
            SciChart.Charting.Numerics.CoordinateProviders.TickCoordinates ticks =
                TickCoordinatesProvider.GetTickCoordinates(minorTicks, numList);
            // Only major coordinates move: each is rounded and shifted half a pixel, so 120.7
            // becomes 121.5, while minor coordinates stay as given.
            for (int i = 0; i < ticks.MajorTickCoordinates.Length; i++)
                ticks.MajorTickCoordinates[i] =
                    (float) (Math.Round(ticks.MajorTickCoordinates[i]) + 0.5);

            return ticks;
        }
    }
}
