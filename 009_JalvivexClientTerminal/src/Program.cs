using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Castle.MicroKernel;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using Castle.Windsor.Proxy;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Languages;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Program;
using Jalvivex.ClientTerminal.Framework.Program.Restart;
using Jalvivex.ClientTerminal.Framework.Resolver;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Updates;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Part.LoginForm;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.Splash;
using Jalvivex.ClientTerminal.Part.Tray;
using Jalvivex.ClientTerminal.Part.WindowCrashDialog;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.StartableFacility;
using NLog;

namespace Jalvivex.ClientTerminal
{
	/// <summary>
	/// The terminal's start: the container, the WPF application, the splash, the language, the update check, the login,
	/// the main window and the tray; it returns when the main window's thread has ended.
	/// </summary>
	public static class Program
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The folder of settings.xml, its backups and defaults.
		/// </summary>
		public static readonly string SettingsDirPath = Path.GetDirectoryName(XmlSettingsStorage.DefaultFilename);

		/// <summary>
		/// Arguments: --layout=file (start with that layout), --noupdate (no update check), --key=... (the encrypted
		/// password of a restart), --nolayout (start from an empty layout).
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			var layoutPath = GetArgument(args, "--layout=");
			var noUpdate = args.Contains("--noupdate");
			var noLayout = args.Contains("--nolayout");
			var key = GetArgument(args, "--" + PasswordCommandLineParameter.Name);
			if (key != null)
				PasswordCommandLineParameter.EncryptedPassword = key;
			Directory.CreateDirectory(SettingsDirPath);

			var container = new WindsorContainer();
			container.AddFacility<OrderedDependenciesFriendlyStartableFacility>(f => f.DeferredStart());
			container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
			container.Kernel.ProxyFactory = new DefaultProxyFactory(AutoNotifyUtils.PersistentProxyGenerator);
			var resolver = new WindsorObjectResolver(container);
			// The startable components read their settings when this batch ends, after the layout is imported.
			var registration = ((IKernelInternal)container.Kernel).OptimizeDependencyResolution();
			container.Install(
				new ClientApiInstaller(Product.Terminal),
				new DefaultInstaller(),
				new JalvivexApiInstaller("Jalvivex Terminal " + Properties.Version.Number),
				new TerminalInstaller(Path.Combine(SettingsDirPath, "settings.xml"), noLayout));

			var storage = container.Resolve<ISettingsStorage>();
			if (layoutPath != null)
				storage.Import(layoutPath);
			registration.Dispose();
			var settingsManager = container.Resolve<ISettingsManager>();
			container.Resolve<IWindowCrashDialogService>();
			WpfApplicationMaintainer.Instance.Start(settingsManager);

			var splash = container.Resolve<ISplashFormService>();
			splash.Show();
			var languageSelector = container.Resolve<ILanguageSelector>();
			if (!languageSelector.LanguageSelected)
				using (splash.PossibleInteractionBlock(languageSelector))
					languageSelector.ShowLanguageSelectorUI();
			ApplyLanguage(((ISettingsAware<LanguageSelectorSettings>)languageSelector).SettingsApplier.Settings.Language);
			if (!noUpdate)
			{
				var updateManager = container.Resolve<IUpdateManager>();
				using (splash.PossibleInteractionBlock(updateManager))
					updateManager.CheckForUpdates(IntPtr.Zero);
			}
			splash.Close();

			var windowManager = container.Resolve<IWindowManager>();
			if (windowManager.Get<LoginPresenter>().ShowModal())
			{
				new DefaultLayoutFactory(container, container.Resolve<ILayoutManager>(), container.Resolve<IAuthenticationService>(),
					settingsManager, noLayout).ProduceDefaultLayoutIfNecessary();
				container.Resolve<IWindowSettingsManager>().CreateWindowWithSettings(typeof(CommonMainFormPresenter), null, null, "Main").ActivateView();
				// The tray window stays hidden until a content shows it, but its thread runs its dispatcher from the start.
				windowManager.Get<TrayPresenter>().UIThread.BeginInvoke(new Action(System.Windows.Threading.Dispatcher.Run));
				container.Resolve<ICloseMinimizeManager>().MainWindow?.UIThread.Thread.Join();
			}
			else
			{
				logger.Info("Login cancelled, exiting");
			}

			storage.Dispose();
			resolver.Dispose();
			WpfApplicationMaintainer.Instance.Dispose();
			ProgramManager.RaiseAfterShutdown(EventArgs.Empty);
		}

		/// <summary>
		/// The value of the first argument that starts with the prefix, or null.
		/// </summary>
		private static string GetArgument(string[] args, string prefix)
		{
			return args.Where(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Select(a => a.Substring(prefix.Length)).FirstOrDefault();
		}

		/// <summary>
		/// The chosen language becomes the UI culture of every thread; Default keeps the system's.
		/// </summary>
		private static void ApplyLanguage(Language language)
		{
			string name = language == Language.EnUs ? "en-US" : language == Language.RuRu ? "ru-RU" : language == Language.ZhCn ? "zh-CN" : null;
			if (name == null)
				return;
			CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo(name);
		}
	}
}
