using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    /// <summary>
    /// Reads the destinations off the UI thread.
    /// </summary>
    public interface IDestinationComboBoxViewModelBg
    {
        [IsAsync]
        void LoadDestinations();
    }
}
