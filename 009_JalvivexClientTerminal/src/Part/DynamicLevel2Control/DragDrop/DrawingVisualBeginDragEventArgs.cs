/*
 * Event data for the start of a drag that keeps the mouse event's position function, so handlers
 * can ask for the press point relative to any element.
 */
using System;
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.DragDrop
{
    public class DrawingVisualBeginDragEventArgs : EventArgs
    {
        private readonly Func<IInputElement, Point> getPosition;

        public DrawingVisualBeginDragEventArgs(Func<IInputElement, Point> getPosition)
        {
            this.getPosition = getPosition;
        }

        public Point GetPosition(IInputElement relativeTo)
        {
            return getPosition(relativeTo);
        }
    }
}
