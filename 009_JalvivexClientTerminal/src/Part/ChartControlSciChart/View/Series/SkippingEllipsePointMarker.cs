/*
 * Thins out the marker centres before an ellipse marker draws them, so that at most
 * MaxPointMarkerCount markers appear. Draw passes the incoming centres through SelectPoints, which
 * copies them into a list. If the list is short enough it yields every point; otherwise it yields
 * points spread evenly along the series.
 */
using System.Collections.Generic;
using System.Windows;

using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Drawing.Common;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Series
{
    public class SkippingEllipsePointMarker : EllipsePointMarker
    {
        public const int MaxPointMarkerCount = 20;

        private static IEnumerable<Point> SelectPoints(IEnumerable<Point> centers)
        {
            // remove every second / third / fourth / whatever point from the center,
            // leaving no more than MaxPointMarkerCount points.

            var points = new List<Point>(centers);

            // At or under the limit nothing is skipped, and the points are yielded in their
            // original order.
            if (points.Count <= MaxPointMarkerCount)
            {
                foreach (var point in points)
                {
                    yield return point;
                }
            }
            else
            {
                // Worked case for 50 points: the stride is 2.5, the counter starts at 1.25 and the
                // first threshold is about 2.5. Points 1, 3, 6, 8 and onwards are yielded, 20 in
                // all, because the counter ends at 51.25 and the thresholds 2.5 + 2.5k stay at or
                // below it for k = 0 to 19.
                double pointsToSkip = 1.0 * points.Count / MaxPointMarkerCount, currentPointIndex = pointsToSkip / 2, nextDrawingPointIndex = pointsToSkip - 0.000001;
                // do not select exactly pointsToSkip, so that points at pointsToSkip, 2*pointsToSkip, 3*pointsToSkip... get selected

                foreach (var point in points)
                {
                    // The counter advances once per point, while the threshold advances by the
                    // stride only after a point is yielded.
                    currentPointIndex++;
                    if (currentPointIndex >= nextDrawingPointIndex)
                    {
                        yield return point;
                        nextDrawingPointIndex += pointsToSkip;
                    }
                }
            }
        }

        public override void Draw(IRenderContext2D context, IEnumerable<Point> centers)
        {
            base.Draw(context, SelectPoints(centers));
        }
    }
}
