/*
 * Contract for a window that stores its position settings, applies them back, and reports whether
 * it has been shown before.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Settings.Common {
	public interface ISettingsAwareForm {
		void StoreSettings();
		void ApplySettings(IWindowPositionSettingsFrontend settings);
		IWindowPositionSettingsFrontend WindowSettings {
			get;
		}
		bool WasShownBefore {
			get;
		}
	}
}
