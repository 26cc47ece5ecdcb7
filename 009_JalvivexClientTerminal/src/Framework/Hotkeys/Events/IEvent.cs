/*
 * Any event that can be bound; it exposes only a user-facing name.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public interface IEvent
    {
        string UserFriendlyName { get; }
    }
}
