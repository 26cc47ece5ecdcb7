using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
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
				Component.For<IAlertsHistoryStorage>().ImplementedBy<AlertsHistoryStorage>(),
				Component.For<IAlertsService, IAlertEventsProvider, IAlertRulesInspector>().ImplementedBy<AlertsService>()
					.StartUsingMethod(s => s.Start()).StopUsingMethod(s => s.Stop()));

			InstallPositionsListsAndManagerWindowsViews(container);
		}

		/// <summary>
		/// The windows' presenters, views, models and settings installers (TerminalInstaller.Positions.Windows.cs).
		/// </summary>
		partial void InstallPositionsListsAndManagerWindowsViews(IWindsorContainer container);
	}
}
