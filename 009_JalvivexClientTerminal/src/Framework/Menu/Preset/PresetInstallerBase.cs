/*
 * Base for preset installers: subclasses add presets for a window type through InstallPresets and
 * may use WindowManager, which stays null until SetWindowManager has been called.
 */
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Framework.Menu.Preset
{
    public abstract class PresetInstallerBase : IPresetInstaller
    {
        private IWindowManager windowManager;

        public abstract void InstallPresets(System.Type windowType, IPresetContainer container);

        protected IWindowManager WindowManager
        {
            get { return windowManager; }
        }

        public void SetWindowManager(IWindowManager windowManager)
        {
            this.windowManager = windowManager;
        }
    }
}
