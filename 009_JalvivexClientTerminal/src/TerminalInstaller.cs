using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace Jalvivex.ClientTerminal
{
	/// <summary>
	/// The terminal's own components: the shell and its services, then each group of windows.
	/// </summary>
	public partial class TerminalInstaller : IWindsorInstaller
	{
		public void Install(IWindsorContainer container, IConfigurationStore store)
		{
			InstallShell(container);
			InstallMarketDataAndOrderEntryWindows(container);
			InstallPositionsListsAndManagerWindows(container);
			InstallCharts(container);
		}

		partial void InstallShell(IWindsorContainer container);

		partial void InstallMarketDataAndOrderEntryWindows(IWindsorContainer container);

		partial void InstallPositionsListsAndManagerWindows(IWindsorContainer container);

		partial void InstallCharts(IWindsorContainer container);
	}
}
