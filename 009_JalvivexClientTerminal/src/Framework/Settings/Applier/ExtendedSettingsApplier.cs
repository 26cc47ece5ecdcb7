/*
 * Applier that, on top of the change callback, watches the current settings' PropertyChanged event
 * and reports when settings are replaced or disposed. Each apply first detaches and reports the
 * old settings, then subscribes the new ones, then stores them and calls the change handler.
 */
using System;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Framework.Settings.Applier
{
	public class ExtendedSettingsApplier<TSettings> :
			SimpleSettingsApplier<TSettings>,
			IDisposable
		where TSettings : class, ISettings
	{
		private readonly SettingsPropertyChangedHandler<TSettings> propertyChangedHandler;
		private readonly SettingsRemovalHandler<TSettings> removalHandler;

		public ExtendedSettingsApplier(
			SettingsChangeHandler<TSettings> changeHandler,
			SettingsPropertyChangedHandler<TSettings> propertyChangedHandler,
			SettingsRemovalHandler<TSettings> removalHandler = null)
			: base(changeHandler)
		{
			// At least one of the two extra handlers must be given, otherwise construction throws.
			if (propertyChangedHandler == null && removalHandler == null)
			{
				throw new InvalidOperationException($"Use {typeof(SimpleSettingsApplier<TSettings>).Name} when you don't need both property change notifications and settings removal notifications");
			}

			this.propertyChangedHandler = propertyChangedHandler;
			this.removalHandler = removalHandler;
		}

		public override void ApplySettings(TSettings newSettings)
		{
			// Runs while the old settings are still stored, before base replaces them.
			OnSettingsRemoved();

			if (newSettings != null && propertyChangedHandler != null)
			{
				newSettings.PropertyChanged += OnSettingsPropertyChanged;
			}

			base.ApplySettings(newSettings);
		}

		protected virtual void OnSettingsRemoved()
		{
			if (Settings == null)
			{
				return;
			}

			if (propertyChangedHandler != null)
			{
				Settings.PropertyChanged -= OnSettingsPropertyChanged;
			}

			removalHandler?.Invoke(Settings);
		}

		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Passes the currently held settings, not the event sender.
			propertyChangedHandler(Settings, e.PropertyName);
		}

		public void Dispose()
		{
			OnSettingsRemoved();
		}
	}
}
