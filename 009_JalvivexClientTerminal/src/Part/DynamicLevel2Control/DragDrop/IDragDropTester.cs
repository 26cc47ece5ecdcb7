/*
 * Tests whether a drag may start or a drop may land, given a function that maps an input element
 * to a point.
 */
using System;
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.DragDrop
{
    public interface IDragDropTester
    {
        DragTestResult TestCanDrag(Func<IInputElement, Point> getRelativePosition);
        DropTestResult TestCanDrop(Func<IInputElement, Point> getRelativePosition);
    }

    
}
