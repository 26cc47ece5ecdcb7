/*
 * View-model base that hands settings handling to an ExtendedSettingsApplier, built in the
 * constructor with three callbacks: apply, property changed and unsubscribe. When settings are
 * applied, the Settings change notification is raised first and then the derived ApplySettings
 * runs. Settings always reads back from the applier, and Dispose disposes it.
 */
using System.Linq.Expressions;
using System.Windows;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
	public abstract class SettingsAwareNotifyPropertyChangedViewModelBase<TSettings> : AutoNotifyBaseClass,ISettingsAware<TSettings>
		where TSettings : class,ISettings
	{
		readonly ExtendedSettingsApplier<TSettings> settingsApplier;

		ISettingsApplier ISettingsAware.SettingsApplier
		{
			get { return settingsApplier; }
		}

		public ISettingsApplier<TSettings> SettingsApplier
		{
			get { return settingsApplier; }
		}

		public TSettings Settings
		{
			get { return settingsApplier.Settings; }
		}

		/// <summary>
		/// Runs after the Settings change notification, with the old and new settings passed on
		/// from the applier.
		/// </summary>
		protected abstract void ApplySettings(TSettings oldSettings, TSettings newSettings);

		protected SettingsAwareNotifyPropertyChangedViewModelBase()
		{
			settingsApplier=new ExtendedSettingsApplier<TSettings>(ApplySettingsBase, OnSettingsPropertyChanged, UnsubscribeFromSettings);
		}

		public virtual void Dispose()
		{
			settingsApplier.Dispose();
		}

		private void ApplySettingsBase(TSettings oldSettings, TSettings newSettings)
		{
			this.RaisePropertyChanged(() => Settings);
			ApplySettings(oldSettings, newSettings);
		}

		[UsedImplicitly]
		protected virtual void OnSettingsPropertyChanged(TSettings settings, string propertyName)
		{}

		protected virtual void UnsubscribeFromSettings(TSettings oldSettings)
		{ }
	}
}
