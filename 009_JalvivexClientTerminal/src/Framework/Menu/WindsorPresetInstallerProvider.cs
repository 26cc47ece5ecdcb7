/*
 * Resolves preset installers through the Windsor-backed object factory. In PostProcessResult it
 * hands each resolved installer the window manager given to the constructor before returning it,
 * so installer code can use WindowManager.
 */
using Jalvivex.ClientTerminal.Framework.Factory;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.Common;
using Castle.Windsor;

namespace Jalvivex.ClientTerminal.Framework.Menu
{
    public class WindsorPresetInstallerProvider : WindsorObjectFactory<IPresetInstaller>, IPresetInstallerProvider
    {
        private readonly IWindowManager windowManager;

        public WindsorPresetInstallerProvider(IWindsorContainer windsorContainer, IWindowManager windowManager) : base(windsorContainer)
        {
            this.windowManager = windowManager;
        }

        protected override IPresetInstaller PostProcessResult(IPresetInstaller result)
        {
            result.SetWindowManager(this.windowManager);
            return base.PostProcessResult(result);
        }
    }
}
