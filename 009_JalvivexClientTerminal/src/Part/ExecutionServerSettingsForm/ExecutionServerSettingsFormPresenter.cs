/*
 * Menu-launched window, restricted to managers, that hosts the execution server settings control.
 * The constructor builds the settings applier and a control presenter over the view's embedded
 * control view. It registers that presenter with the base class as a disposable presenter, the
 * role in which its HandleViewDestroyed disposes the control view. When settings are applied,
 * window settings go to the view and display settings go to the control presenter. Before any
 * settings exist, PersistId falls back to a per-instance Guid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
	[MenuWindow(
		AllowCreation = false,
		AllowHistory = true,
		GroupCaption = "T(E_xecution server settings)",
		MenuName = "T(_Windows)",
		MenuPosition = 3.0,
		GroupPosition = 1.0,
		ShowCreated = false,
		AutomationId = "NewExecutionServerSettingsMenuItem")]
	[IsRestrictedTo(RestrictionRules.IsManager)]
	[SettingsInstallerType(typeof (ExecutionServerSettingsFormSettingsInstaller))]
	public sealed class ExecutionServerSettingsFormPresenter : ManagedPresenterBase, ISettingsAwareWindow<ExecutionServerSettingsFormSettings>, IMenuWindow
	{
		/// <summary>
		/// Shared by WindowType and CategoryId. The settings installer compares persist ids against
		/// it.
		/// </summary>
		public const string ExecutionServerSettingsCategoryId = "ExecutionServerSettings";
		private readonly ExtendedSettingsApplier<ExecutionServerSettingsFormSettings> settingsApplier;
		private readonly IExecutionServerSettingsFormView view;
		private readonly ExecutionServerSettingsControlPresenter ExecutionServerSettingsControlPresenter;
		/// <summary>
		/// Fallback persist id, used only while GetSettings returns null.
		/// </summary>
		private Guid uniqueId = Guid.NewGuid();

		public ExecutionServerSettingsFormPresenter(IExecutionServerSettingsFormView view, IHotkeyManager hotkeyManager,
			BusAuthenticationService busAuthenticationService, IExecutionServerNamesProvider executionServerNamesProvider)
			: base(view, null, hotkeyManager)
		{
			this.view = view;
			// ApplySettings and OnSettingsPropertyChanged are the callbacks this applier is given
			// for the window's settings.
			settingsApplier =
				new ExtendedSettingsApplier<ExecutionServerSettingsFormSettings>(
					ApplySettings, OnSettingsPropertyChanged, null);
			ExecutionServerSettingsControlPresenter = new ExecutionServerSettingsControlPresenter(view.ExecutionServerSettingsView, busAuthenticationService, executionServerNamesProvider);
			AddDisposablePresenter(ExecutionServerSettingsControlPresenter);
		}

		private void OnSettingsPropertyChanged(ExecutionServerSettingsFormSettings settings, string propertyName)
		{
		}

		private void ApplySettings(ExecutionServerSettingsFormSettings oldSettings,
			ExecutionServerSettingsFormSettings newSettings)
		{
			// Window position settings go to the form view. Display settings go down to the
			// control presenter.
			view.ApplySettings(newSettings.WindowSettings);
			ExecutionServerSettingsControlPresenter.ApplySettings(newSettings.DisplaySettings);
		}

		public override bool IsSame(Dictionary<string, object> parameters)
		{
			// Returns false for any parameters, so no existing window is ever reported as matching
			// them.
			return false;
		}

		public override string WindowType
		{
			get { return ExecutionServerSettingsCategoryId; }
		}

		public string PersistId
		{
			get
			{
				// Until settings are attached, the Guid string keeps the id unique to this window
				// instance.
				if (this.GetSettings() == null)
					return uniqueId.ToString();
				return this.GetSettings().PersistId;
			}
		}

		public string CategoryId
		{
			get { return ExecutionServerSettingsCategoryId; }
		}

		ISettingsApplier ISettingsAware.SettingsApplier
		{
			get { return settingsApplier; }
		}

		public ISettingsApplier<ExecutionServerSettingsFormSettings> SettingsApplier
		{
			get { return settingsApplier; }
		}
		public override object[] Additional
		{
			// The view is the only extra object supplied.
			get { return new object[] {view}; }
		}

		public override string Caption
		{
			get { return Strings.T("Execution server settings"); }
		}

		public override event EventHandler CaptionChanged;

		public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;
		public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
	}
}
