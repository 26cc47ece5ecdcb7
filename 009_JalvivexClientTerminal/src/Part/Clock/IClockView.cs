using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.Clock
{
    /// <summary>
    /// Clock window. Call Attach before use and Detach when it is closed.
    /// </summary>
    public interface IClockView : IWindowView
    {
        /// <summary>
        /// Applies the whole settings object to the view.
        /// </summary>
        void ApplySettings(ClockSettings settings);

        void DeactivateView();

        /// <summary>
        /// Connects this view to the Model Chain node.
        /// </summary>
        /// <param name="clockObserver">Model Chain link.</param>
        /// <param name="clockModel"></param>
        void Attach(IClockObserver clockObserver, ClockModel clockModel);

        /// <summary>
        /// Disconnects the view from the Model Chain link.
        /// </summary>
        void Detach();
    }
}
