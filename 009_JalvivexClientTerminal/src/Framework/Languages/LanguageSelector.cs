/*
 * Keeps the user's chosen interface language in settings and lets the user pick it in a dialog
 * that interrupts the splash screen. The settings installer returns hardcoded defaults for the
 * "LanguageSelector" persist id. The interface installer puts that group in the platform section
 * and shows an enum editor for Language. LanguageSelector loads its settings in the constructor,
 * records the applied language in currentLanguage, and offers a restart when the Language setting
 * later changes to another value. ShowLanguageSelectorUI turns that restart offer off while it
 * writes the dialog's choice back into the settings.
 */
using System;
using System.Windows.Forms;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.Splash;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.WpfMessageBoxForm;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Languages
{
	public class LanguageSelectorSettingsInstaller : ISettingsInstaller
	{
		public ISettings GetHardcodedDefaults(String persistId, Type windowType)
		{
			// Defaults are built only for the language selector's own persist id; any other id
			// gets null.
			if (persistId == LanguageSelector.LanguageSelectorPersistId)
			{
				return new LanguageSelectorSettingsBackend
				{
					PersistId = persistId,
				}.WrapBackend();
			}
			return null;
		}
	}

	public class LanguageSelectorSettingsInterfaceInstaller : ISettingsInterfaceInstaller
	{
		/// <summary>
		/// This is translated once for each installer instance and is used as the group name in
		/// SetUpSettingsGroup.
		/// </summary>
		public readonly string LanguageSelectorSettingsGroupTitle = Strings.T("Language");

		public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
		{
			settings.SetSectionName(SettingsSectionNames.PlatformSectionName)
					.SetGroupName(LanguageSelectorSettingsGroupTitle)
					.ShowGroupItemId(LanguageSelector.LanguageSelectorPersistId);
		}

		public void BuildSettingPane(Part.Settings.Pane.IEditorPane editorPane, ISettings settings, Type windowType)
		{
			// The settings passed in for this group must be LanguageSelectorSettings, or the cast
			// throws InvalidCastException.
			var casted = (LanguageSelectorSettings) settings;
			editorPane.AddEnumEditor(Strings.T("Interface language (requires restart)"), casted, () => casted.Language);
		}
	}

	/// <summary>
	/// The languages to choose from, bound to the Language of its data context, the view model.
	/// </summary>
	public class LanguageSelectorView : WpfMessageBoxMessageViewBase
	{
		public LanguageSelectorView()
		{
			var editor = new EnumEditor(null);
			// The binding has no explicit source, so WPF resolves the Language path against the
			// view's DataContext, which is the view model.
			editor.SetValueBinding(new System.Windows.Data.Binding(nameof(LanguageSelectorViewModel.Language)));
			Content = editor;
		}
	}

	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class LanguageSelectorViewModel : AutoNotifyBaseClass
	{
		public virtual Language Language { get; set; }

		protected LanguageSelectorViewModel()
		{
		}

		/// <summary>
		/// Instances come from the proxy creator, not from the protected constructor. The class
		/// attribute names the interceptor, and Language is virtual so it can be overridden.
		/// </summary>
		public static LanguageSelectorViewModel Create()
		{
			return AutoNotifyPropertyChangedProxyCreator.Instance.Create<LanguageSelectorViewModel>();
		}
	}

	[SettingsInstallerType(typeof(LanguageSelectorSettingsInstaller))]
	[SettingsInterfaceInstallerType(typeof(LanguageSelectorSettingsInterfaceInstaller))]
	public class LanguageSelector : ILanguageSelector, ISplashInterruptor, ISettingsAware<LanguageSelectorSettings>
	{
		/// <summary>
		/// This is read from the applier's current settings on every call, not cached.
		/// </summary>
		public bool LanguageSelected
		{
			get { return settingsApplier.Settings.LanguageSelected; }
		}

		public const string LanguageSelectorPersistId = "LanguageSelector";

		public event EventHandler BeginInterrupt;
		public event EventHandler EndInterrupt;

		private readonly ICloseMinimizeManager closeMinimizeManager;
		private readonly ExtendedSettingsApplier<LanguageSelectorSettings> settingsApplier;
		/// <summary>
		/// Holds the language from the last ApplySettings call. OnSettingsPropertyChanged and
		/// ShowLanguageSelectorUI both compare new choices against it.
		/// </summary>
		private Language currentLanguage;

		private string PersistId
		{
			get { return LanguageSelectorPersistId; }
		}

		private string CategoryId
		{
			get { return null; }
		}

		ISettingsApplier ISettingsAware.SettingsApplier { get { return settingsApplier; } }
		public ISettingsApplier<LanguageSelectorSettings> SettingsApplier { get { return settingsApplier; } }

		public LanguageSelector(ISettingsManager settingsManager, ICloseMinimizeManager closeMinimizeManager)
		{
			this.closeMinimizeManager = closeMinimizeManager;
			// ApplySettings and OnSettingsPropertyChanged are handed to the applier as its two
			// callbacks. The stored settings are then loaded and applied through it.
			settingsApplier = new ExtendedSettingsApplier<LanguageSelectorSettings>(ApplySettings, OnSettingsPropertyChanged);
			settingsApplier.ApplySettings(settingsManager.GetSettings(GetType(), CategoryId, PersistId));
		}

		private void ApplySettings(LanguageSelectorSettings oldSettings, LanguageSelectorSettings newSettings)
		{
			// Only the value is recorded here. The restart prompt below tells the user that a new
			// language takes effect after a restart.
			currentLanguage = newSettings.Language;
		}

		/// <summary>
		/// ShowLanguageSelectorUI clears this while it writes the dialog's result, so its own write
		/// does not bring up the restart prompt.
		/// </summary>
		private bool proposeRestartOnLanguageChanged = true;

		protected virtual void OnSettingsPropertyChanged(LanguageSelectorSettings settings, string propertyName)
		{
			if (proposeRestartOnLanguageChanged)
			{
				if (propertyName == Property.NameOf<LanguageSelectorSettings, Language>(s => s.Language))
				{
					// For example, if the applied language is A, choosing A again offers nothing,
					// while choosing B offers a restart that names B's display name.
					if (settings.Language != currentLanguage)
					{
						closeMinimizeManager.OfferRestart(Strings.T("Language"), Strings.T(
							"Language changed to {0}.\r\n" +
							"You need to restart the program for the changes to take effect.\r\n\r\n" +
							"Do you want to restart now?",
							DisplayNameHelper.GetEnumValueDisplayName(settings.Language)));
					}
				}
			}
		}

		private void RaiseBeginInterrupt()
		{
			EventUtil.Raise(BeginInterrupt, this, new EventArgs());
		}

		private void RaiseEndInterrupt()
		{
			EventUtil.Raise(EndInterrupt, this, new EventArgs());
		}

		/// <summary>
		/// Returns true when the picked language differs from the one last applied.
		/// LanguageSelected is set to true in either case.
		/// </summary>
		public bool ShowLanguageSelectorUI()
		{
			// BeginInterrupt is raised first. The finally block restores the restart flag and
			// raises EndInterrupt even if the dialog throws.
			RaiseBeginInterrupt();
			proposeRestartOnLanguageChanged = false;
			try
			{
				var ctx = LanguageSelectorViewModel.Create();

				// The dialog's result is not checked, so ctx.Language is copied into the settings
				// after the call whatever the button.
				WpfMessageBox.ShowEx(ThreadPresenterService.GetCurrentThreadPresenter(), ctx, Strings.T("Language"), WpfMessageBoxButtonDescriptors.OK, MessageBoxIcon.None, DialogResult.OK, DialogResult.None, new LanguageSelectorView());
				settingsApplier.Settings.Language = ctx.Language;
				settingsApplier.Settings.LanguageSelected = true;
				return currentLanguage != ctx.Language;
			}
			finally
			{
				proposeRestartOnLanguageChanged = true;
				RaiseEndInterrupt();
			}
		}
	}
}
