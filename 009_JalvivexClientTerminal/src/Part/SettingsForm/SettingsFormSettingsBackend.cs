/*
 * Empty backend carrying the inherited persist id and window settings, linked to
 * SettingsFormSettings as its frontend type.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.SettingsForm
{
	using Jalvivex.Common.Utils;

	[FrontendSettingsType(typeof(SettingsFormSettings))]
	public class SettingsFormSettingsBackend : WindowPresenterSettingsBackend, ISettingsFormSettingsBackend
	{
	}
}
