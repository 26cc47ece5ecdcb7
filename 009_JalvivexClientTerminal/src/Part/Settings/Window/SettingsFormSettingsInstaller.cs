/*
 * Supplies hardcoded defaults only for the persist id "SettingsWindow", as a wrapped backend with
 * default window position; any other id returns null.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Settings.Window
{
	public class SettingsFormSettingsInstaller : ISettingsInstaller
	{
		public ISettings GetHardcodedDefaults(string persistId, Type windowType)
		{
			if (persistId == "SettingsWindow")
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
