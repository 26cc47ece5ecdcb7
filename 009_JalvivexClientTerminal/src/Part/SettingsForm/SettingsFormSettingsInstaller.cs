/*
 * Supplies hardcoded defaults for the hotkeys window: a wrapped backend with the given persist id
 * and a default window position, or null for any other persist id.
 */
namespace Jalvivex.ClientTerminal.Part.SettingsForm
{
	using Jalvivex.ClientTerminal.Framework.Settings;
	using Jalvivex.ClientTerminal.Framework.Settings.Library;

	public class SettingsFormSettingsInstaller : ISettingsInstaller
	{
		public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
		{
			if (persistId == SettingsFormPresenter.SettingsFormPersistId)
			{
				return SettingsWrapper.WrapBackend(new SettingsFormSettingsBackend
				{
					PersistId = persistId,
					
					WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
				});
			}

			return null;
		}
	}
}
