using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System;
using Jalvivex.ClientTerminal.Framework.Navigation;
using Jalvivex.ClientTerminal.Part.HotkeyCommands;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Charts;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Level2;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows.Open;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.TwitterForm;
using Jalvivex.Config.StartableFacility;

namespace Jalvivex.ClientTerminal
{
	public partial class TerminalInstaller
	{
		partial void InstallShellOnWindows(IWindsorContainer container)
		{
			container.Register(
				Component.For<CommonMainFormPresenter>().LifestyleTransient(),
				Component.For<TwitterFormPresenter>().LifestyleTransient(),
				Component.For<ITwitterFormView>().ImplementedBy<TwitterFormView>().LifestyleTransient(),
				Component.For<IWindowsNavigator>().ImplementedBy<WindowsNavigator>(),
				Component.For<UrlNavigator>(),

				Component.For<CloseMinimizeManagerCommandProvider>().Start(),
				Component.For<ExitApplicationCommand>(),
				Component.For<ActivateMainWindowCommand>(),
				Component.For<OpenLevel2WithTicker>(),
				Component.For<OpenTimeSalesWithTicker>(),
				Component.For<OpenChartWithTicker>(),
				Component.For<OpenTwitterWithTicker>(),
				Component.For<DuplicateWindowCommand>(),
				Component.For<ShowAllWindowsCommand>(),
				Component.For<MinimizeAllWindowsCommand>(),
				Component.For<CancelCommandsProvider>().Start(),
				Component.For<CancelAllBestsCommand>(),
				Component.For<CancelAllBuysCommand>(),
				Component.For<CancelAllOrdersCommand>(),
				Component.For<CancelAllSellsAndShortsCommand>(),
				Component.For<CancelAllSellsCommand>(),
				Component.For<CancelAllShortsCommand>(),
				Component.For<CancelBestBuysCommand>(),
				Component.For<CancelBestSellsCommand>(),
				Component.For<CancelFirstCommand>(),
				Component.For<CancelLastCommand>(),
				Component.For<ChartsCommandsProvider>().Start(),
				Component.For<ShowHidePrePostMarketCommand>(),
				Component.For<Level2CommandsProvider>().Start(),
				Component.For<Level2CenteringCommand>(),
				Component.For<OrderCommandsProvider>().Start(),
				Component.For<SendOrderCommand>());
		}
	}
}
