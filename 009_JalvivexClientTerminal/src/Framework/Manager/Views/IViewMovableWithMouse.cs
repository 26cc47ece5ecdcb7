using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
    /// <summary>
    /// Lets a view be dragged by the mouse, optionally only while the given modifier keys are held.
    /// </summary>
    public interface IViewMovableWithMouse {
        /// <summary>
        /// Determines if this view can be moved with mouse.
        /// </summary>
        bool MoveViewWithMouse { get; set; }

        /// <summary>
        /// If <see cref="MoveViewWithMouse"/> is true, view can be moved with mouse only when this modifiers is pressed.
        /// </summary>
        ModifierKeys ActivationModifiers { get; set; }
    }
}
