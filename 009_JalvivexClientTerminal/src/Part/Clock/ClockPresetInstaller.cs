/*
 * Adds one menu preset that opens the given clock window type under the caption Clock, placed
 * directly in the menu rather than in a submenu, at position 10.
 */
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using System;

namespace Jalvivex.ClientTerminal.Part.Clock
{
	public class ClockPresetInstaller : PresetInstallerBase
	{
		public override void InstallPresets(Type windowType, IPresetContainer container)
		{
			WindowPreset item = new WindowPreset(WindowManager)
			{
				Caption = "Clock",
				PutIntoSubmenu = false,
				ItemPosition = 10.0,
				PresenterType = windowType
			};
			container.Add(item);
		}
	}
}
