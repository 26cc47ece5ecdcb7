using Castle.Windsor;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.MainForm;

namespace Jalvivex.ClientTerminal
{
	public static partial class Program
	{
		static partial void ProduceDefaultLayoutIfNecessary(IWindsorContainer container, bool noLayout)
		{
			new DefaultLayoutFactory(container, container.Resolve<ILayoutManager>(), container.Resolve<IAuthenticationService>(),
				container.Resolve<ISettingsManager>(), noLayout).ProduceDefaultLayoutIfNecessary();
		}

		static partial void OpenMainWindow(IWindowSettingsManager windowSettingsManager)
		{
			windowSettingsManager.CreateWindowWithSettings(typeof(CommonMainFormPresenter), null, null, "Main");
		}
	}
}
