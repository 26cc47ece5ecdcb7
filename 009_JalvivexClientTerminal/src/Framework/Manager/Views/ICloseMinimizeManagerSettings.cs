/*
 * Window-manager settings come in two layers. ICloseMinimizeManagerSettings holds the values:
 * minimizing, activation, grid snapping, mouse handling, window placement and theme.
 * ICloseMinimizeManagerSettingsBackend adds the ISettingsBackend persistence contract and a
 * HasValue flag for each of the thirteen values. Each flag must stay paired with its value
 * property, so adding or renaming a setting means changing both interfaces.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Wpf.Themes;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
	public interface ICloseMinimizeManagerSettings {
		bool MinimizeAllWindows { get; set; }
		bool BringUpAllWindowsOnActivation { get; set; }
		bool SnapWindowsToGrid { get; set; }
		bool SnapGridStrict { get; set; }
		bool AlwaysSendLastSingleButtonClicks { get; set; }
		bool ResendUnhandledDoubleClicksAsSingle { get; set; }
		bool MoveWindowsWithMouse { get; set; }
		bool OpenWindowsOnTheSameScreenAsParent { get; set; }
		/// <summary>
		/// ModifierKeys is a flags enum, so one value can hold several keys at once.
		/// </summary>
		System.Windows.Input.ModifierKeys GridStickingIgnoreModifiers { get; set; }
		System.Windows.Input.ModifierKeys WindowMouseMovingModifiers { get; set; }
		int SnapGridWidth { get; set; }
		int SnapGridHeight { get; set; }
		JalvivexTheme CurrentTheme { get; set; }
	}

	public interface ICloseMinimizeManagerSettingsBackend : ICloseMinimizeManagerSettings, ISettingsBackend {
		bool MinimizeAllWindowsHasValue { get; set; }
		bool BringUpAllWindowsOnActivationHasValue { get; set; }
		bool SnapWindowsToGridHasValue { get; set; }
		bool SnapGridStrictHasValue { get; set; }
		bool AlwaysSendLastSingleButtonClicksHasValue { get; set; }
		bool ResendUnhandledDoubleClicksAsSingleHasValue { get; set; }
		bool MoveWindowsWithMouseHasValue { get; set; }
		bool OpenWindowsOnTheSameScreenAsParentHasValue { get; set; }
		bool GridStickingIgnoreModifiersHasValue { get; set; }
		bool WindowMouseMovingModifiersHasValue { get; set; }
		bool SnapGridWidthHasValue { get; set; }
		bool SnapGridHeightHasValue { get; set; }
		bool CurrentThemeHasValue { get; set; }
	}
}
