/*
 * Snaps the cursor to the nearest data point in X and records the master chart's cursor position
 * in MousePoint, which is cleared when the mouse leaves the surface. On each move, every visible
 * series is hit-tested and the hit X closest to the mouse wins. The event is then passed on with
 * that X and the original Y, and its Handled result is copied back.
 */
using System.Windows;
using NLog;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
	/// <summary>
	/// SnappingCursorModifier adds <see cref="MousePoint"/> dependency property that is a <see cref="Nullable{Point}"/>
	/// holding the value of the point of the master events.
	/// </summary>
	public class SnappingCursorModifier : SafeCursorModifier
	{
		public static readonly DependencyProperty MousePointProperty = DependencyProperty.Register(
			"MousePoint", typeof(Point?), typeof(SnappingCursorModifier), new PropertyMetadata(default(Point?)));

		public Point? MousePoint
		{
			get { return (Point?)GetValue(MousePointProperty); }
			set { SetValue(MousePointProperty, value); }
		}

		private void ResetMouseCoordinates()
		{
			MousePoint = null;
		}

		protected override void OnParentSurfaceMouseLeave()
		{
			ResetMouseCoordinates();
			base.OnParentSurfaceMouseLeave();
		}

		public override void OnModifierMouseMove(ModifierMouseArgs e)
		{
			var eArgs = e;
			// A negative X, or a surface with no series, skips snapping and passes the event on
			// unchanged.
			if (e.MousePoint.X >= 0 && ParentSurface != null && ParentSurface.RenderableSeries != null && ParentSurface.RenderableSeries.Count > 0)
			{
				double minXPoint = 0.0;
				bool isFirst = true;
				foreach (var renderableSeries in ParentSurface.RenderableSeries)
				{
					if (renderableSeries.IsVisible)
					{
						HitTestInfo info;
						try
						{
							info = renderableSeries.HitTest(e.MousePoint, false);
						}
						catch (System.IndexOutOfRangeException)
						{
							// Sometimes the IndexOutOfRangeException is thrown from inside the library
							continue;
						}
						if (info.IsWithinDataBounds)
						{
							if (!isFirst)
							{
								// Ties keep the earlier series. With the mouse at 103 and hits at
								// 100 and then 105, the later hit is taken because 2 is less than
								// 3.
								if (System.Math.Abs(minXPoint - e.MousePoint.X) <= System.Math.Abs(info.HitTestPoint.X - e.MousePoint.X))
								{
									continue;
								}
							}
							minXPoint = info.HitTestPoint.X;
							isFirst = false;
						}
					}
				}
				if (!isFirst)
				{
					var eArgs2 = new ModifierMouseArgs(new Point(minXPoint, e.MousePoint.Y), e.MouseButtons, e.Modifier, e.Delta, e.IsMaster, e.Source)
					{
						Handled = e.Handled
					};
					eArgs = eArgs2;
				}
			}

            var snappingCursorModifierMouseArgs = e as SnappingCursorModifierMouseArgs;
            // For a forwarded SnappingCursorModifierMouseArgs, OldIsMaster decides, so an event
            // that a subclass forced to master records nothing unless it came from the master
            // chart.
            if (snappingCursorModifierMouseArgs != null ? snappingCursorModifierMouseArgs.OldIsMaster : e.IsMaster)
            {
				MousePoint = eArgs.MousePoint;
            }

			base.OnModifierMouseMove(eArgs);
            e.Handled = eArgs.Handled;
        }    
	}
}
