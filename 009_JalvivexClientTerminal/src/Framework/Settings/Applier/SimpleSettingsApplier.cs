/*
 * Holds one settings object and calls the change handler with old and new values on each apply.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Applier
{
	public class SimpleSettingsApplier<TSettings> : ISettingsApplier<TSettings>
		where TSettings : ISettings
	{
		private readonly SettingsChangeHandler<TSettings> changeHandler;
		private TSettings settings;

		public SimpleSettingsApplier(SettingsChangeHandler<TSettings> changeHandler)
		{
			this.changeHandler = changeHandler;
		}

		ISettings ISettingsApplier.Settings => settings;
		public TSettings Settings => settings;

		public void ApplySettings(ISettings newSettings)
		{
			// Only the untyped overload skips an equal value; the typed overload always calls the
			// handler.
			if (Equals(newSettings, settings))
			{
				return;
			}

			ApplySettings((TSettings)newSettings);
		}

		public virtual void ApplySettings(TSettings newSettings)
		{
			var oldSettings = settings;
			settings = newSettings;

			changeHandler(oldSettings, newSettings);
		}
	}
}
