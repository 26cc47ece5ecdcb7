/*
 * Supplies the installer's settings path and noLayout flag and registers the shell. The shell
 * covers settings, the window managers, hotkeys, links, layouts, tickers, diagnostics, debug and
 * hotkey commands, and the shell's own windows. Services without a lifestyle are singletons, and
 * forwarded interfaces share one instance. Presenters, views and models are transient. Components
 * marked Start are created and started by the startable facility, not on first resolve.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Languages;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Navigation;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Shtirlitz;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Framework.Updates;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Jalvivex.ClientTerminal.Part.ActivityLog;
using Jalvivex.ClientTerminal.Part.Clock;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Charts;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Level2;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows.Open;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows;
using Jalvivex.ClientTerminal.Part.HotkeyCommands;
using Jalvivex.ClientTerminal.Part.LoginControl;
using Jalvivex.ClientTerminal.Part.LoginForm;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.MessagesForm;
using Jalvivex.ClientTerminal.Part.Settings.Window;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.SettingsForm;
using Jalvivex.ClientTerminal.Part.Splash;
using Jalvivex.ClientTerminal.Part.Test;
using Jalvivex.ClientTerminal.Part.Tray;
using Jalvivex.ClientTerminal.Part.TwitterForm;
using Jalvivex.ClientTerminal.Part.WebForms.RegistrationForm;
using Jalvivex.ClientTerminal.Part.WebForms.RestorePasswordForm;
using Jalvivex.ClientTerminal.Part.WebForms.WithdrawForm;
using Jalvivex.ClientTerminal.Part.WebForms;
using Jalvivex.ClientTerminal.Part.WindowCrashDialog;
using Jalvivex.ClientTerminal.Part.WindowDispatcher;
using Jalvivex.ClientTerminal.Service;
using Jalvivex.Config.StartableFacility;
using Shtirlitz.Archiver;
using Shtirlitz.Reporter;

namespace Jalvivex.ClientTerminal
{
	public partial class TerminalInstaller
	{
		/// <summary>
		/// This is handed to the settings storage as its path constructor argument, and after the
		/// constructor it is never null.
		/// </summary>
		private readonly string settingsPath;
		/// <summary>
		/// This is handed to the settings storage as its noLayout constructor argument.
		/// </summary>
		private readonly bool noLayout;

		/// <summary>
		/// The settings file the terminal keeps its layout in; with noLayout it starts from an empty one.
		/// </summary>
		public TerminalInstaller(string settingsPath = null, bool noLayout = false)
		{
			// A null path falls back to XmlSettingsStorage.DefaultFilename, the same file whose
			// folder Program uses as its settings directory.
			this.settingsPath = settingsPath ?? XmlSettingsStorage.DefaultFilename;
			// With noLayout set to true, the storage starts from an empty layout instead of the
			// saved one.
			this.noLayout = noLayout;
		}

		/// <summary>
		/// The shell: settings, the window managers, hotkeys, links, layouts and the shell's own windows. Services are
		/// singletons, presenters and views transient; what only listens is started with the container.
		/// </summary>
		partial void InstallShell(IWindsorContainer container)
		{
			// Dependency.OnValue matches the storage's path and noLayout constructor parameters by
			// name. Forwarded singletons such as IWindowManager with IWindowManagerEx share one
			// RestrictiveWindowManager. LoginPresenter and ILoginController are transient, so each
			// resolve gives a new presenter. ContextCheckingInterceptor is an open generic
			// registered per thread, so each thread gets its own instance for each closed type.
			// Started components include ConflictServiceStarter, LinkManager, ParentWindowService,
			// TickerManager and the debug command providers. The commands themselves are plain
			// singletons.
			container.Register(
				Component.For<ISettingsStorage>().ImplementedBy<XmlSettingsStorageWithMigrations>()
					.DependsOn(Dependency.OnValue("path", settingsPath), Dependency.OnValue("noLayout", noLayout)),
				Component.For<ISettingsManager>().ImplementedBy<SettingsManager>(),
				Component.For<UIThreadHelper>(),
				Component.For<IWindowRestrictionManager>().ImplementedBy<WindowRestrictionManager>(),
				Component.For<IWindowManager, IWindowManagerEx>().ImplementedBy<RestrictiveWindowManager>(),
				Component.For<ICloseMinimizeManager>().ImplementedBy<CloseMinimizeManager>(),
				Component.For<IWindowSettingsManager>().ImplementedBy<WindowSettingsManager>(),
				Component.For<IWindowCrashDialogService>().ImplementedBy<WindowCrashDialogService>(),
				Component.For<IHotkeyManager>().ImplementedBy<HotkeyManager>(),
				Component.For<IHotkeyConflictService>().ImplementedBy<HotkeyConflictService>(),
				Component.For<HotkeyManagerSettingsInterfaceInstaller>().LifestyleTransient(),
				Component.For<ConflictServiceStarter>().Start(),
				Component.For<CustomEditorControlWindsorFactoryInitializer>().Start(),
				Component.For<IParentLinkDataServiceFactory>().ImplementedBy<ParentLinkDataServiceFactory>(),
				Component.For<ILinkManager>().ImplementedBy<LinkManager>().Start(),
				Component.For<ILinkableExecutionQueryService>().ImplementedBy<LinkableExecutionQueryService>().LifestyleTransient(),
				Component.For<ILayoutManager>().ImplementedBy<LayoutManager>(),
				Component.For<ParentWindowService>().Start(),
				Component.For<ITickerManager>().ImplementedBy<TickerManager>().Start(),
				Component.For(typeof(ContextCheckingInterceptor<>)).LifestylePerThread(),
				Component.For<IPresetInstallerProvider>().ImplementedBy<WindsorPresetInstallerProvider>(),
				Component.For<ISettingsInterfaceInstallerProvider>().ImplementedBy<WindsorSettingsInterfaceInstallerProvider>(),
				Component.For<ISplashFormService>().ImplementedBy<SplashFormService>(),
				Component.For<ILanguageSelector>().ImplementedBy<LanguageSelector>(),
				Component.For<IUpdateManager>().ImplementedBy<UpdateManager>(),
				Component.For<ServerManagerUrls>(),
				Component.For<IArchiver>().ImplementedBy<ZipArchiver>(),
				Component.For<IReporter>().ImplementedBy<LayoutReporter>(),
				Component.For<ShtirlitzManager>().Start(),
				Component.For<WebFormsManager>(),

				Component.For<DebugCommandProvider>().Start(),
				Component.For<CloseWindowCommand>(),
				Component.For<ThrowExceptionCommand>(),
				Component.For<EndUILoopCommand>(),
				Component.For<AbortThreadCommand>(),
				Component.For<OpenWindowDispatcherCommand>(),
				Component.For<HangThreadCommand>(),
				Component.For<TestFormCommandProvider>().Start(),
				Component.For<ShowTestFormCommand>(),

				Component.For<IMainFormView>().ImplementedBy<MainWpfView>().LifestyleTransient(),
				Component.For<MainFormModel>().LifestyleTransient(),
				Component.For<LoginPresenter, ILoginController>().ImplementedBy<LoginPresenter>().LifestyleTransient(),
				Component.For<ILoginFormView>().ImplementedBy<LoginWpfFormView>().LifestyleTransient(),
				Component.For<LoginModel>().LifestyleTransient(),
				Component.For<TrayPresenter>().LifestyleTransient(),
				Component.For<ITrayView>().ImplementedBy<TrayView>().LifestyleTransient(),
				Component.For<ActivityLogPresenter>().LifestyleTransient(),
				Component.For<IActivityFormView>().ImplementedBy<ActivityLogWpfFormView>().LifestyleTransient(),
				Component.For<ActivityLogModel>().LifestyleTransient(),
				Component.For<ClockPresenter>().LifestyleTransient(),
				Component.For<IClockView>().ImplementedBy<ClockWpfFormView>().LifestyleTransient(),
				Component.For<ClockModel>().LifestyleTransient(),
				Component.For<SettingsFormPresenter>().LifestyleTransient(),
				Component.For<ISettingsFormView>().ImplementedBy<SettingsFormView>().LifestyleTransient(),
				Component.For<SettingsWindowPresenter>().LifestyleTransient(),
				Component.For<ISettingsWindowView>().ImplementedBy<SettingsWpfWindowView>().LifestyleTransient(),
				Component.For<WindowDispatcherFormPresenter>().LifestyleTransient(),
				Component.For<IWindowDispatcherFormView>().ImplementedBy<WindowDispatcherFormView>().LifestyleTransient(),
				Component.For<MessagesFormPresenter>().LifestyleTransient(),
				Component.For<IMessagesFormView>().ImplementedBy<MessagesFormView>().LifestyleTransient(),
				Component.For<RegistrationFormPresenter>().LifestyleTransient(),
				Component.For<IRegistrationFormView>().ImplementedBy<RegistrationFormView>().LifestyleTransient(),
				Component.For<RestorePasswordFormPresenter>().LifestyleTransient(),
				Component.For<RestorePasswordFormView>().LifestyleTransient(),
				Component.For<WithdrawFormPresenter>().LifestyleTransient(),
				Component.For<WithdrawFormView>().LifestyleTransient());

			// This second batch registers the main window presenter, which Program creates by type
			// through IWindowSettingsManager, along with the windows navigator and the hotkey
			// command providers. Each provider is started by the facility, while its commands are
			// singletons that are resolved when first needed. OrderCommandParametersEditor is the
			// only transient component here besides the two presenters and the one view, so each
			// use gets a fresh editor.
			container.Register(
				Component.For<CommonMainFormPresenter>().LifestyleTransient(),
				Component.For<TwitterFormPresenter>().LifestyleTransient(),
				Component.For<ITwitterFormView>().ImplementedBy<TwitterFormView>().LifestyleTransient(),
				Component.For<IWindowsNavigator>().ImplementedBy<WindowsNavigator>(),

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
				Component.For<SendOrderCommand>(),
				Component.For<OrderCommandParametersEditor>().LifestyleTransient());
		}
	}
}
