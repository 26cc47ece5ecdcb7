/*
 * Preset that opens a window: Execute asks the window manager for the window of PresenterType with
 * Parameters and activates its view, so PresenterType must be set before the menu item runs it.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Framework.Menu.Preset
{
    public class WindowPreset : MenuPresetBase, IWindowPreset
    {
        private readonly IWindowManager windowManager;

        public WindowPreset(IWindowManager windowManager)
        {
            this.windowManager = windowManager;
        }

        public Dictionary<string, object> Parameters { get; set; }

        public System.Type PresenterType { get; set; }

        public override void Execute()
        {
            windowManager.Get(PresenterType, Parameters).ActivateView();
        }
    }
}
