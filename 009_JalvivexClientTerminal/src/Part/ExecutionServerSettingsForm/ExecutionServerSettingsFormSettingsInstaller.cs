/*
 * Supplies built-in defaults for the form. For any persist id, including the category id, it
 * returns a wrapped form backend with that persist id and the default window position. The
 * backend's field initializer adds an empty control settings backend.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
	public class ExecutionServerSettingsFormSettingsInstaller : ISettingsInstaller
	{
		public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
		{
			if (persistId == ExecutionServerSettingsFormPresenter.ExecutionServerSettingsCategoryId)
				return SettingsWrapper.WrapBackend(new ExecutionServerSettingsFormSettingsBackend()
				{
					PersistId = persistId,
					WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
				});

			return SettingsWrapper.WrapBackend(new ExecutionServerSettingsFormSettingsBackend()
			{
				PersistId = persistId,
				WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
			});
		}
	}
}
