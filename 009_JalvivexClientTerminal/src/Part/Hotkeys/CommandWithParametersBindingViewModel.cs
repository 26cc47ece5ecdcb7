/*
 * Adds no members of its own. It passes the command, binding item, conflict service and dispatcher
 * object straight to CommandBindingViewModelBase, so all of its behaviour comes from that base
 * class.
 */
using System.Windows.Threading;

using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    public class CommandWithParametersBindingViewModel : CommandBindingViewModelBase
    {
        public CommandWithParametersBindingViewModel(IEventCommand command, HotkeyBindingItem bindingItem, IHotkeyConflictService conflictService, DispatcherObject disp)
            : base(command, bindingItem, conflictService, disp)
        {
        }
    }
}
