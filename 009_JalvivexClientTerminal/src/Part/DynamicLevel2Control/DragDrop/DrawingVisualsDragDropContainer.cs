/*
 * Turns left-button press, move and release over a visuals container into a drag-and-drop session,
 * asking a pluggable tester whether a drag may start, whether a drop is allowed, and which cursor
 * to show. A press the tester accepts captures the mouse, records the start point and raises the
 * begin event. A release, or CancelDrag, asks the tester once more, releases capture and raises
 * the drop event with the shift. Every path passes a position function rather than a point, so the
 * same handling works from a mouse event or from the global Mouse position.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.DragDrop
{
    public class DrawingVisualsDragDropContainer : DrawingVisualsContainer
    {
        /// <summary>
        /// Press point relative to this control, recorded in BeginDrag; EndDrag subtracts it from
        /// the release point to build the shift.
        /// </summary>
        private Point startDragPosition;

        public bool IsDragMode { get; private set; }

        public IDragDropTester DragDropTester { get; set; }

        public event EventHandler<DrawingVisualBeginDragEventArgs> OnBeginDragVisual;

        protected virtual void RaiseOnBeginDragVisualEvent(DrawingVisualBeginDragEventArgs e)
        {
            OnBeginDragVisual?.Invoke(this, e);
        }

        public event EventHandler<DrawingVisualDropEventArgs> OnDropVisual;

        protected virtual void RaiseOnDropVisualEvent(DrawingVisualDropEventArgs e)
        {
            OnDropVisual?.Invoke(this, e);
        }

        public void CancelDrag()
        {
            if (IsDragMode)
            {
                // Cancelling still goes through EndDrag, so OnDropVisual is raised with
                // DropAllowed taken from the tester at the current mouse position.
                EndDrag(Mouse.GetPosition);
            }
        }

        /// <summary>
        /// Re-evaluates the cursor at the current mouse position without waiting for a mouse move.
        /// </summary>
        public void Refresh()
        {
            HandleMouseMove(Mouse.GetPosition);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            HandleMouseMove(e.GetPosition);
        }

        /// <summary>
        /// With no tester nothing happens; otherwise the cursor comes from the drop test while
        /// dragging and from the drag test otherwise.
        /// </summary>
        private void HandleMouseMove(Func<IInputElement, Point> getRelativePosition)
        {
            if (DragDropTester == null)
            {
                return;
            }
            
            if (IsDragMode)
            {
                var dropTestResult = DragDropTester.TestCanDrop(getRelativePosition);
                Cursor = dropTestResult.Cursor;
            }
            else
            {
                var dragTestResult = DragDropTester.TestCanDrag(getRelativePosition);
                Cursor = dragTestResult.Cursor;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (DragDropTester == null)
            {
                return;
            }
            
            var dragTestResult = DragDropTester.TestCanDrag(e.GetPosition);
            Cursor = dragTestResult.Cursor;

            if (dragTestResult.CanDrag)
            {
                BeginDrag(e);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (!IsDragMode)
            {
                return;
            }

            if (DragDropTester == null)
            {
                throw new InvalidOperationException("Unable to handle drag-drop without tester");
            }

            EndDrag(e.GetPosition);
        }

        private void BeginDrag(MouseButtonEventArgs e)
        {
            IsDragMode = true;
            // Capture keeps move and release events coming to this control even when the pointer
            // leaves it, so the drag ends here.
            Mouse.Capture(this);

            startDragPosition = e.GetPosition(this);

            RaiseOnBeginDragVisualEvent(new DrawingVisualBeginDragEventArgs(e.GetPosition));

            HandleMouseMove(e.GetPosition);
        }

        /// <summary>
        /// The drop test runs while IsDragMode is still true; the final refresh runs after it is
        /// cleared, so it shows the drag-test cursor. Example: start (10,20), release (35,15) gives
        /// Shift (25,-5).
        /// </summary>
        private void EndDrag(Func<IInputElement, Point> getPosition)
        {
            // check if drop is allowed
            var dropTestResult = DragDropTester.TestCanDrop(getPosition);

            // raise event
            Mouse.Capture(null);

            IsDragMode = false;
            var eventArgs = new DrawingVisualDropEventArgs(getPosition(this) - startDragPosition, getPosition, dropTestResult.CanDrop);
            RaiseOnDropVisualEvent(eventArgs);

            // refresh cursor
            HandleMouseMove(Mouse.GetPosition);
        }
    }

    public class DragTestResult
    {
        public bool CanDrag { get; set; }

        public Cursor Cursor { get; set; }
    }

    public class DropTestResult
    {
        public bool CanDrop { get; set; }

        public Cursor Cursor { get; set; }
    }
}
