using System.Linq;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts
{
    /// <summary>
    /// An event of a binding conflicts when another binding that is not disabled is bound to an equal event.
    /// </summary>
    public class HotkeyConflictService : IHotkeyConflictService
    {
        private HotkeyManagerSettings settings;

        public void Start(HotkeyManagerSettings newSettings)
        {
            settings = newSettings;
        }

        public void Stop()
        {
            settings = null;
        }

        public bool IsConflicting(IHotkeyBindingItem bindingItem, IEvent boundEvent)
        {
            // Read once into a local so a Stop between the check and the query cannot null the
            // settings.
            var current = settings;
            // Before Start, after Stop, or for a null event, nothing conflicts.
            if (current == null || boundEvent == null)
                return false;

#pragma warning disable 612
            // Warning 612, use of an obsolete member, is silenced for this query. The item itself
            // and any item sharing the same BoundEvents collection are skipped. Events are
            // compared with Equals, not by reference.
            return current.Bindings.Any(other => !ReferenceEquals(other, bindingItem)
                                                 && !ReferenceEquals(other.BoundEvents, bindingItem.BoundEvents)
                                                 && other.Enabled != HotkeyBindingEnabledState.Disabled
                                                 && other.BoundEvents != null
                                                 && other.BoundEvents.Any(e => Equals(e, boundEvent)));
#pragma warning restore 612
        }
    }
}
