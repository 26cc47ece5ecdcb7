/*
 * Context given to commands; it carries the managed window presenter involved.
 */
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public interface IEventContext
    {
        IManagedPresenter Window { get; }
    }
}
