/*
 * Event data for a drop: how far the pointer moved since the drag began, whether the tester
 * allowed the drop, and a function giving the drop point relative to any element.
 */
using System;
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.DragDrop
{
    public class DrawingVisualDropEventArgs : EventArgs
    {
        private readonly Func<IInputElement, Point> getPosition;

        public DrawingVisualDropEventArgs(Vector shift, Func<IInputElement, Point> getPosition, bool dropAllowed)
        {
            this.getPosition = getPosition;
            Shift = shift;
            DropAllowed = dropAllowed;
        }

        public Vector Shift { get; private set; }

        public bool DropAllowed { get; private set; }

        public Point GetDropPosition(IInputElement relativeTo)
        {
            return getPosition(relativeTo);
        }
    }
}
