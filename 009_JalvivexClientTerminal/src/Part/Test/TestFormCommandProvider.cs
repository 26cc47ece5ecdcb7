/*
 * Passes the hotkey manager and a one-element command array holding ShowTestFormCommand to the
 * base command provider.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;

namespace Jalvivex.ClientTerminal.Part.Test
{
	public class TestFormCommandProvider : CommandProviderBase
	{
		public TestFormCommandProvider(IHotkeyManager hotkeyManager, ShowTestFormCommand showTestFormCommand)
			: base(hotkeyManager, new IEventCommand[] { showTestFormCommand })
		{
		}
	}
}
