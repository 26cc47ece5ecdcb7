/*
 * Hands the chart settings manager to the view's view model on construction, then forwards chart
 * settings to that view model and disposes the view once it is destroyed.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    public class ChartStructureControlPresenter : IDisposablePresenter
    {
        private readonly ChartStructureControlView view;

        public ChartStructureControlPresenter(ChartStructureControlView view, IChartControlSettingsManager settingsManager)
        {
            this.view = view;
            view.ViewModel.SettingsManager = settingsManager;
        }

        public void ApplySettings(IChartSettingsFrontend settings)
        {
            view.ViewModel.ApplySettings(settings);
        }

        /// <summary>
        /// Disposing the view also disposes the view model it owns.
        /// </summary>
        public void HandleViewDestroyed()
        {
            view.Dispose();
        }
    }
}
