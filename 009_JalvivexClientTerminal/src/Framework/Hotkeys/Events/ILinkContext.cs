/*
 * Event context that carries link information along with the window.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public interface ILinkContext : IEventContext
    {
        LinkInfo LinkInfo { get; }
    }
}
