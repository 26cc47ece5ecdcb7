/*
 * Pans the X axis by dragging. A mouse-down inside the surface starts a drag, each master
 * mouse-move shifts the IndexRange bound to VisibleRange by the horizontal pixel movement since
 * the last move, and mouse-up or leaving the surface ends the drag. Only the master chart captures
 * and releases the mouse. A press and release at the same point is left unhandled, so a plain
 * click can still reach other modifiers.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SciChart.Charting;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;
using SciChart.Data.Model;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public class PanModifier : ChartModifierBase
    {
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(
            "VisibleRange", typeof (IRange), typeof (ChartModifierBase), new PropertyMetadata(default(IRange)));

        private Point _lastPoint;
        private Point _startPoint;
        

        public IRange VisibleRange
        {
            get { return (IRange) GetValue(VisibleRangeProperty); }
            set { SetValue(VisibleRangeProperty, value); }
        }

        public bool IsDragging { get; protected set; }

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            // A second press while already dragging, or a press outside the bounds, is ignored and
            // left unhandled.
            if (IsDragging || !IsPointWithinBounds(e))
            {
                return;
            }
            var mousePoint = e.MousePoint;
            base.OnModifierMouseDown(e);
            e.Handled = true;
            _startPoint = mousePoint;
            _lastPoint = _startPoint;
            StartDragging(e.IsMaster);
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (!IsDragging)
            {
                return;
            }
            base.OnModifierMouseUp(e);
            e.Handled = _startPoint != e.MousePoint;
            _startPoint = new Point();
            StopDragging(e.IsMaster);
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            if (!IsDragging || !e.IsMaster)
            {
                return;
            }
            e.Handled = true;
            SetCursor(Cursors.Hand);
            var currentPoint = e.MousePoint;
            Pan(currentPoint, _lastPoint, _startPoint);
            _lastPoint = currentPoint;
        }

        protected override void OnParentSurfaceMouseLeave()
        {
            // Passes true, so capture is released no matter which chart the drag started on.
            StopDragging(true);
        }

        private void Pan(Point currentPoint, Point lastPoint, Point startPoint)
        {
            var deltaX = currentPoint.X - lastPoint.X;


            var indexRange = VisibleRange as IndexRange;
            if (indexRange == null)
            {
                return;
            }
            // The pixel delta is subtracted straight from both index bounds, which keeps the
            // width: a range of 100..200 dragged 5 pixels right becomes 95..195. Fractional pixel
            // deltas are rounded by Math.Round before the int cast.
            var newMin = (int) (Math.Round(indexRange.Min - deltaX));
            var newMax = (int) (Math.Round(indexRange.Max - deltaX));
            var updatedRange = new IndexRange(newMin, newMax);

            // A range the X axis rejects is dropped, so the view stays put for this move while
            // _lastPoint still advances.
            if (XAxis.IsValidRange(updatedRange))
            {
                VisibleRange = updatedRange;
            }
        }

        private void StartDragging(bool captureMouse)
        {
            if (captureMouse)
            {
                ModifierSurface.CaptureMouse();
            }
            IsDragging = true;
        }

        private void StopDragging(bool releaseMouseCapture)
        {
            IsDragging = false;
            SetCursor(null);
            if (releaseMouseCapture)
            {
                ModifierSurface.ReleaseMouseCapture();
            }
        }
    }
}
