/*
 * Registers the positions, list and manager windows in two batches. The first batch holds
 * singleton services: a thread-safe memoized activator, the alert rules and history storages, and
 * the alerts service. The second batch holds a transient presenter and view for each window, plus
 * settings-pane installers for some windows and a proxy-created watch-list model. The history
 * storage is started by the startable facility. The alerts service is started through Start and
 * stopped through Stop.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.Alerts.View;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm;
using Jalvivex.ClientTerminal.Part.NewHighNewLowForm;
using Jalvivex.ClientTerminal.Part.PositionsForm;
using Jalvivex.ClientTerminal.Part.TraderParametersEditForm;
using Jalvivex.ClientTerminal.Part.UserListForm;
using Jalvivex.ClientTerminal.Part.WatchListForm;
using Jalvivex.Common.Utils;
using Jalvivex.Config.StartableFacility;

namespace Jalvivex.ClientTerminal
{
	public partial class TerminalInstaller
	{
		/// <summary>
		/// Positions, watch list, new high / new low, users, trader parameters, execution server
		/// settings and alerts: the services behind them, then their windows.
		/// </summary>
		partial void InstallPositionsListsAndManagerWindows(IWindsorContainer container)
		{
			container.Register(
				// the row controls' cell activator, which the level 1 control shares
				Component.For<IActivator>().ImplementedBy<MemoizedActivator>().DependsOn(Dependency.OnValue("threadsafe", true)),
				Component.For<IAlertRulesStorage, IAlertRulesProvider>().ImplementedBy<AlertRulesStorage>(),
				Component.For<IAlertsHistoryStorage>().ImplementedBy<AlertsHistoryStorage>().Start(),
				Component.For<IAlertsService, IAlertEventsProvider, IAlertRulesInspector>().ImplementedBy<AlertsService>()
					.StartUsingMethod(s => s.Start()).StopUsingMethod(s => s.Stop()));

			// Every component in this batch is transient, so each window that is opened gets its
			// own presenter and view.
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
