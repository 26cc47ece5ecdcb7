/*
 * Zooms axes with the mouse wheel around the cursor, so the point under the cursor stays put.
 * Every wheel event is passed on as a master event, and PerformZoom then applies the grow factor
 * to the Y axes, the X axes or both, according to XyDirection. For each axis the fraction is
 * divided between the low and high ends by the cursor's relative position. An X axis on an
 * IndexRange gets a forced one-index step when the ordinary split would move neither end by a
 * whole point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using JetBrains.Annotations;
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Utility;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
	/// <summary>
	/// A <see cref="SmartMouseWheelZoomModifier"/> allows the user to zoom in the Axis using the mouse wheel.
	/// </summary>
	/// <seealso cref="M:SciChart.Charting.ChartModifiers.ChartModifierBase"/>
	public class SmartMouseWheelZoomModifier : MouseWheelZoomModifier
	{
		/// <summary>
		///  Called when an event occurs on the parent <see cref="P:SciChart.Charting.ChartModifiers.ChartModifierBase.ModifierSurface"/>
		///  received a Mouse Wheel event
		/// </summary>
		/// <param name="e">The <see cref="SciChart.Core.Utility.Mouse.ModifierMouseArgs" /> instance containing the event data</param>
		/// <seealso cref="SciChart.Charting.ChartModifiers.ChartModifierBase" />
		public override void OnModifierMouseWheel(ModifierMouseArgs e)
		{
	        // Rebuilt with isMaster set to true so the base handles it as a master event even on a
	        // linked chart. Handled carries over.
	        var eArgs = new ModifierMouseArgs(e.MousePoint, e.MouseButtons, e.Modifier, e.Delta, true, e.Source)
	        {
	            Handled = e.Handled
	        };
	        base.OnModifierMouseWheel(eArgs);
		}

        /// <summary>
        /// Calculates and performs the Zoom.
        /// </summary>
        /// <param name="mousePoint">The mouse point to zoom into.</param>
        /// <param name="xValue">The x growfactor.</param>
        /// <param name="yValue">The y growfactor.</param>
        protected override void PerformZoom(Point mousePoint, double xValue, double yValue)
        {
            if (this.XyDirection == XyDirection.YDirection || this.XyDirection == XyDirection.XYDirection)
            {
                PerformZoomBy(this.GrowFactor * xValue, mousePoint, this.YAxes, "Growing YRange: {0}");
            }
            if (this.XyDirection == XyDirection.XDirection || this.XyDirection == XyDirection.XYDirection)
            {
                PerformZoomBy(this.GrowFactor * yValue, mousePoint, this.XAxes, "Growing XRange: {0}");
            }
        }

        private void PerformZoomBy(double fraction, Point mousePoint, [NotNull] IEnumerable<IAxis> axisCollection, string logMessage)
        {
            foreach (var axis in axisCollection)
            {
                SmartGrowBy(mousePoint, axis, fraction);
            }
            SciChartDebugLogger.Instance.WriteLine(logMessage, fraction);
        }

        private void SmartGrowBy([NotNull] Point mousePoint, [NotNull] IAxis axis, double fraction)
        {
            double dimension = GetAxisDimension(axis);
            // Location is measured from the left for horizontal axes and from the bottom for
            // vertical ones, because screen Y grows downwards.
            double location = (axis.IsHorizontalAxis ? mousePoint.X : (dimension - mousePoint.Y));
            // The fraction is split by the cursor's relative position: a width of 400, X of 100
            // and fraction of 0.1 give low 0.025 and high 0.075.
            double low = (location / dimension) * fraction;
            double high = (1 - (location / dimension)) * fraction;

            // Horizontal Y axes and vertical X axes count the other way, and so do flipped axes.
            // The swap runs when exactly one of these holds.
            var alsoSwitch = axis.IsHorizontalAxis && !axis.IsXAxis || !axis.IsHorizontalAxis && axis.IsXAxis;
            if (alsoSwitch && !axis.FlipCoordinates || !alsoSwitch && axis.FlipCoordinates)
            {
                double swap = high;
                high = low;
                low = swap;
            }

            if (!SmartZoomBy(axis, low, high))
                axis.ZoomBy(low, high);
        }

        private static double GetAxisDimension([NotNull] IAxis axis)
        {
            double dimension = axis.IsHorizontalAxis ? axis.Width : axis.Height;

            var sciChartSurface = axis.ParentSurface as SciChartSurface;
            // A collapsed axis falls back to the size of the chart's render surface.
            if (axis.Visibility == Visibility.Collapsed && sciChartSurface != null)
            {
                dimension = axis.IsHorizontalAxis ? sciChartSurface.RenderSurface.ActualWidth : sciChartSurface.RenderSurface.ActualHeight;
            }
            return dimension;
        }

        private bool SmartZoomBy([NotNull] IAxis axis, double lowFraction, double highFraction)
        {
            if (!axis.IsXAxis)
                return false;

            var indexRange = axis.VisibleRange as IndexRange;
            if (indexRange == null)
                return false;

            int diff = indexRange.Diff;
            bool isZoomingOut = lowFraction < 0;

            // We can't really achieve nice zoom-out single point range
            if (diff == 1 && isZoomingOut)
                return false;

            // lowN and highN are how many points each end would move. If either reaches one point,
            // the ordinary ZoomBy is used instead.
            double lowN = Math.Abs(lowFraction*diff);
            double highN = Math.Abs(highFraction*diff);

            // We need at least 1 point on range visible
            if (lowN >= 1 || highN >= 1)
                return false;

            // One point expressed as a fraction of the range, negated when zooming out; a diff of
            // 20 gives 0.05.
            double delta = (isZoomingOut ? -1 : 1)/(double) diff;

            // The end that would move more is forced to move exactly one point, while the other
            // end keeps its fraction. With diff 20, low 0.01 and high 0.03, highN is 0.6 and lowN
            // is 0.2, so the call is ZoomBy(0.01, 0.05).
            if (highN > lowN)
            {
                axis.ZoomBy(lowFraction, delta);
            }
            else
            {
                axis.ZoomBy(delta, highFraction);
            }

            return true;
        }
    }
}
