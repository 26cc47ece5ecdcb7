/*
 * Backend data for the settings form, tied by attribute to the SettingsFormSettings frontend type.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Settings.Window
{
	[FrontendSettingsType(typeof(SettingsFormSettings))]
	public class SettingsFormSettingsBackend : WindowPresenterSettingsBackend, ISettingsFormSettingsBackend
	{
	}
}
