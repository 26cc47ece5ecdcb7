/*
 * Clock settings joined with the window presenter's frontend settings, adding nothing more.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Clock
{
	public interface IClockSettingsFrontend : IClockSettings, IWindowPresenterSettingsFrontend
	{
	}
}
