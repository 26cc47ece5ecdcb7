/*
 * Declares three update calls for the main form's view model, and each one is marked with the
 * IsAsync attribute.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Part.WindowMenu;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    public interface IMainFormViewModelUI
    {
        [IsAsync]
        void UpdateExecutionServerToolTip();

        [IsAsync]
        void UpdateModel();

        [IsAsync]
        void UpdateProperties();
    }
}
