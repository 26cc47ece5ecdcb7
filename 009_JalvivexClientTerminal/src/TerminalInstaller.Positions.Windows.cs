using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.Alerts.View;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm;
using Jalvivex.ClientTerminal.Part.NewHighNewLowForm;
using Jalvivex.ClientTerminal.Part.PositionsForm;
using Jalvivex.ClientTerminal.Part.TraderParametersEditForm;
using Jalvivex.ClientTerminal.Part.UserListForm;
using Jalvivex.ClientTerminal.Part.WatchListForm;

namespace Jalvivex.ClientTerminal
{
	public partial class TerminalInstaller
	{
		/// <summary>
		/// Each window's presenter under its own type, as the window manager, the menu, the hotkey
		/// commands and the layouts resolve it, with the view it takes; settings interface installers
		/// that take services are resolved from here too.
		/// </summary>
		partial void InstallPositionsListsAndManagerWindowsViews(IWindsorContainer container)
		{
			container.Register(
				Component.For<PositionsFormPresenter>().LifestyleTransient(),
				Component.For<IPositionsFormView>().ImplementedBy<PositionsFormWpfView>().LifestyleTransient(),
				Component.For<PositionsFormSettingsInterfaceInstaller>().LifestyleTransient(),

				Component.For<WatchListFormPresenter>().LifestyleTransient(),
				Component.For<IWatchListFormView>().ImplementedBy<WatchListFormWpfView>().LifestyleTransient(),
				Component.For<WatchListFormModel>().UsingFactoryMethod(() => AutoNotifyPropertyChangedProxyCreator.Instance.Create<WatchListFormModel>()).LifestyleTransient(),
				Component.For<WatchListFormSettingsInterfaceInstaller>().LifestyleTransient(),

				Component.For<NewHighNewLowFormPresenter>().LifestyleTransient(),
				Component.For<INewHighNewLowFormView>().ImplementedBy<NewHighNewLowFormView>().LifestyleTransient(),
				Component.For<NewHighNewLowFormSettingsInterfaceInstaller>().LifestyleTransient(),

				Component.For<UserListFormPresenter>().LifestyleTransient(),
				Component.For<IUserListFormView>().ImplementedBy<UserListFormWpfView>().LifestyleTransient(),

				Component.For<TraderParametersEditFormPresenter>().LifestyleTransient(),
				Component.For<ITraderParametersEditFormView>().ImplementedBy<TraderParametersEditFormView>().LifestyleTransient(),

				Component.For<ExecutionServerSettingsFormPresenter>().LifestyleTransient(),
				Component.For<IExecutionServerSettingsFormView>().ImplementedBy<ExecutionServerSettingsFormView>().LifestyleTransient(),

				Component.For<AlertTablesFormPresenter>().LifestyleTransient(),
				Component.For<IAlertTablesFormView>().ImplementedBy<AlertTablesFormWpfView>().LifestyleTransient());
		}
	}
}
