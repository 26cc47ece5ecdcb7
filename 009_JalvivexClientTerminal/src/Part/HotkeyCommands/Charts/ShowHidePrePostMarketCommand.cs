/*
 * Flips the pre-/post-market visibility flag on the chart window where the hotkey fires. The
 * constructor looks up the stored "Charts2" settings for ChartFormPresenter and keeps their chart
 * settings only if they exist and are ChartFormSettings. If they are not kept, Execute does
 * nothing and reports false. Otherwise Execute changes the settings of the window it receives, not
 * the stored ones.
 */
#pragma warning disable 1591

using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Charts {
	/// <summary>
	/// This command toggles the presence of pre-/post-market trading data on the charts
	/// </summary>
	public class ShowHidePrePostMarketCommand : EventCommandBase {


		public ShowHidePrePostMarketCommand(ISettingsManager settingsManager)
			: base(HidePremarketCommandId, ChartsCommandsProvider.CategoryInfo) {
			// A null result or a settings object of another type leaves chartSettings null, which
			// disables Execute.
			ISettings settings = settingsManager.GetSettings(typeof(ChartFormPresenter), null, "Charts2");
			if (settings == null)
				return;

			if (!(settings is ChartFormSettings chartFormSettings))
				return;

			chartSettings = chartFormSettings.ChartSettings;
		}

		public override bool Execute(ICommandParameters parameters, IEventContext context) {
			if (chartSettings == null)
				return false;

			// Any other window is ignored, but the command still returns true.
			if (context.Window is ChartFormPresenter chartForm) {
				var charSettings = (IChartSettings) chartForm.SettingsApplier.Settings.ChartSettings;
				charSettings.HidePrePostMarket = !charSettings.HidePrePostMarket;
			}

			return true;
		}

		public override string GetDescription(ICommandParameters parameters) {
			return Strings.T("Show/Hide pre-/post-market data");
		}

		#region Statics

		/// <summary>
		/// ID of the command that shows or hides pre-/post-market data on the charts.
		/// </summary>
		public const string HidePremarketCommandId = "ShowHidePrePostMarket";

		#endregion

		#region Properties

		private readonly IChartSettings chartSettings;

		#endregion

	}
}
