/*
 * Presents the hotkey settings window to the window manager. The constructor passes the settings
 * manager, hotkey manager, conflict service and destinations provider to the view's Attach. It
 * then wraps ApplySettings in a SimpleSettingsApplier, so that new SettingsFormSettings reach the
 * view. The presenter keeps no settings state of its own. Caption, window type and persist id are
 * constants, and IsSame answers true for any parameters.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;

namespace Jalvivex.ClientTerminal.Part.SettingsForm
{
	[MenuWindow(AllowCreation = false, GroupCaption = "T(_Hotkeys)", MenuName = "T(_Windows)", MenuPosition = 3.0, GroupPosition = 4.5, ShowCreated = false, AutomationId = "HotkeysMenuItem", IsSettings = true)]
	[SettingsInstallerType(typeof(SettingsFormSettingsInstaller))]
	public class SettingsFormPresenter : ManagedPresenterBase, ISettingsAwareWindow<SettingsFormSettings>, ISettingsFormObserver, IMenuWindow
	{
		/// <summary>
		/// Shared with SettingsFormSettingsInstaller, which builds default settings only when asked
		/// for this id.
		/// </summary>
		public const string SettingsFormPersistId = "NewSettingsWindow";

		private readonly SimpleSettingsApplier<SettingsFormSettings> settingsApplier;
		private readonly ISettingsFormView view;

		public SettingsFormPresenter(ISettingsFormView view, 
			ISettingsManager manager, 
			IHotkeyManager hotkeyManager, 
			IHotkeyConflictService conflictService,
			IDestinationsProvider destinationsProvider,
			Dictionary<string, object> parameters = null)
			: base(view, parameters, hotkeyManager)
		{
			this.view = view;
			this.view.Attach(manager, hotkeyManager, conflictService, destinationsProvider);

			// Created after the view is attached; the applier calls ApplySettings with old and new
			// settings, and only the new ones are passed on.
			settingsApplier = new SimpleSettingsApplier<SettingsFormSettings>(ApplySettings);
		}

		private void ApplySettings(SettingsFormSettings oldSettings, SettingsFormSettings newSettings)
		{
			this.view.ApplySettings(newSettings);
		}

		public override object[] Additional
		{
			get { return new object[] { view }; }
		}

		public override string Caption
		{
			get { return "Hotkeys"; }
		}

		public override string WindowType
		{
			get { return "Settings"; }
		}

		public string PersistId
		{
			get { return SettingsFormPersistId; }
		}

		public string CategoryId
		{
			get { return null; }
		}

		public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
		public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;
		public override event EventHandler CaptionChanged;

		public override bool IsSame(Dictionary<string, object> parameters)
		{
			// Returns true whatever parameters are given, including null.
			return true;
		}

		ISettingsApplier ISettingsAware.SettingsApplier
		{
			get { return settingsApplier; }
		}


		public ISettingsApplier<SettingsFormSettings> SettingsApplier
		{
			get { return settingsApplier; }
		}
	}
}
