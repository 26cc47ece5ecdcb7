/*
 * Checks hotkey bindings for conflicts. Start receives the hotkey manager settings and Stop ends
 * the service. IsConflicting tests one binding against one bound event.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts
{
    public interface IHotkeyConflictService
    {
        void Start(HotkeyManagerSettings newSettings);
        void Stop();

        bool IsConflicting(IHotkeyBindingItem bindingItem, IEvent boundEvent);
    }
}
