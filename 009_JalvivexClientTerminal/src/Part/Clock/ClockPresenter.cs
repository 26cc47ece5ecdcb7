/*
 * Drives a clock window that shows the time for a chosen exchange time zone, refreshed once a
 * second. The presenter keeps the model's CurrentType and the settings' CurrentType in step in
 * both directions, and each handler writes only when the values differ, so the two updates do not
 * bounce back and forth. A thread-pool timer is started when the view loads and disposed when the
 * view is destroyed. On each tick it formats the time from the time service into the model's
 * CurrentValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.Common.Time;
using NLog;
using Jalvivex.ClientTerminal.Framework;

namespace Jalvivex.ClientTerminal.Part.Clock
{
    [MenuWindow(AllowCreation = false, GroupCaption = "T(Cloc_k)", MenuName = "T(_Windows)", MenuPosition = 3.0, GroupPosition = 10.0, ShowCreated = false, PresetInstaller = typeof(ClockPresetInstaller), AutomationId = "NewClockMenuItem")]
    [SettingsInstallerType(typeof(ClockSettingsInterfaceInstaller))]
    [SettingsInterfaceInstallerType(typeof(ClockSettingsInterfaceInstaller))]
    public class ClockPresenter : ManagedPresenterBase, ISettingsAwareWindow<ClockSettings>, ISettingsAwareWindow, IManagedPresenter, IWindowPresenter, IWindowOperations, System.Windows.Forms.IWin32Window, IActivatableView, IDynamicCaptionWindow, IViewMovableWithMouse, ISettingsAware, ISettingsAware<ClockSettings>, ISingleWindow, IClockObserver, IMenuWindow, IMenuAware
	{
		private const string ClockPersistId = "ClockInstance";

		public const string ClockCategoryId = "Clock";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly ExtendedSettingsApplier<ClockSettings> settingsApplier;

		private readonly IClockView view;

		private readonly ITimeService timeService;

		private readonly ClockModel model;

		private readonly System.Threading.Timer timer;

		/// <summary>
		/// Falls back to a fixed id until settings have been applied; Caption reuses this value.
		/// </summary>
		public string PersistId
		{
			get
			{
				if (settingsApplier.Settings == null)
				{
					return "ClockInstance";
				}
				return settingsApplier.Settings.PersistId;
			}
		}

		ISettingsApplier ISettingsAware.SettingsApplier => settingsApplier;

		public ISettingsApplier<ClockSettings> SettingsApplier => settingsApplier;

		public string CategoryId => "Clock";

		public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;

		public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

		public ClockPresenter(IClockView view, ITimeService timeService, ClockModel model, IHotkeyManager hotkeyManager) : base(view, null, hotkeyManager)
		{
			this.view = view;
			this.timeService = timeService;
			this.model = model;
			settingsApplier = new ExtendedSettingsApplier<ClockSettings>(ApplySettings, OnSettingsPropertyChanged, null);
			// Fills CurrentValue once before the view is attached, so the view does not show an
			// empty time while the timer is idle. The single-argument timer constructor sets no
			// due time, so the timer stays idle until HandleViewLoaded calls Change.
			OnTimer(null);
			timer = new System.Threading.Timer(OnTimer);
			view.Attach(this, model);
			this.model.PropertyChanged += OnModelPropertyChanged;
		}

		/// <summary>
		/// Reports a match for every parameter set.
		/// </summary>
		public override bool IsSame(Dictionary<string, object> parameters)
		{
			return true;
		}

		private void ApplySettings(ClockSettings oldSettings, ClockSettings newSettings)
		{
			model.CurrentType = newSettings.CurrentType;
			view.ApplySettings(newSettings);
		}

		private void OnSettingsPropertyChanged(ClockSettings settings, string propertyName)
		{
			if (propertyName == "CurrentType" && model.CurrentType != settings.CurrentType)
			{
				model.CurrentType = settings.CurrentType;
			}
		}

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CurrentType")
			{
				// Refreshes the shown time at once for the new zone instead of waiting up to one
				// second for the next tick.
				OnTimer(null);
				if (settingsApplier.Settings != null && settingsApplier.Settings.CurrentType != model.CurrentType)
				{
					settingsApplier.Settings.CurrentType = model.CurrentType;
				}
			}
		}

		public override object[] Additional => new object[1] { view };

		public void SwitchTimeZone()
		{
			// Toggles between Moscow (local) and New York (exchange) time; any other value also switches to
			// Moscow time.
			model.CurrentType = ((model.CurrentType == ExchangeTime.Moscow) ? ExchangeTime.NewYork : ExchangeTime.Moscow);
		}

		public void HandleViewLoaded()
		{
			// First tick runs immediately, then every 1000 ms; the callbacks run on a thread-pool
			// thread.
			timer.Change(0, 1000);
		}

		protected override void HandleViewDestroyed()
		{
			// The timer is disposed first so that no new tick is scheduled while the settings
			// applier and base are torn down.
			timer.Dispose();
			settingsApplier.Dispose();
			base.HandleViewDestroyed();
		}

		private void OnTimer(object state)
		{
			// Any error from the time service or from formatting is logged and swallowed, so a
			// failing tick leaves the previous value shown and the next tick tries again. The
			// format is 24-hour, for example 14:05:09.
			try
			{
				DateTime time = timeService.GetTime(model.CurrentType);
				model.CurrentValue = time.ToString("HH:mm:ss");
			}
			catch (Exception exception)
			{
				Logger.Error(exception, "Error while updating timer");
			}
		}

		public override string Caption => PersistId;

		public override string WindowType => null;

		public override event EventHandler CaptionChanged;
	}
}
