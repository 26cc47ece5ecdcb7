/*
 * Event context that carries only the window passed at construction and exposes it read-only.
 */
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public class HotkeyDefaultWindowContext : IEventContext
    {
        private readonly IManagedPresenter window;

        public HotkeyDefaultWindowContext(IManagedPresenter window)
        {
            this.window = window;
        }

        public IManagedPresenter Window
        {
            get
            {
                return this.window;
            }
        }
    }
}
