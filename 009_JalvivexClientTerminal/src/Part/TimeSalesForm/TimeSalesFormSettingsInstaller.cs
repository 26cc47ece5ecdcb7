/*
 * Supplies hardcoded default settings for a Time & Sales window. Any non-null persist id,
 * "TimeSales" included, gets a fresh backend carrying that id and a default window position,
 * wrapped for use.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm
{
	public class TimeSalesFormSettingsInstaller : ISettingsInstaller
	{

		public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
		{
			// A null persist id gets no defaults at all.
			if (persistId == null)
				return null;

			if (persistId == "TimeSales")
				return SettingsWrapper.WrapBackend(new TimeSalesFormSettingsBackend
				{
					PersistId = persistId,
					WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
				});

			// Default
			return SettingsWrapper.WrapBackend(new TimeSalesFormSettingsBackend
				{
					PersistId = persistId,
					WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
				});
		}
	}
}
