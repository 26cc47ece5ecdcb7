/*
 * UI-side call, flagged IsAsync, that hands the combo box a list of destination strings.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public interface IDestinationComboBoxViewModelUI
    {
        [IsAsync]
        void SetDestinations(List<string> list);
    }
}
