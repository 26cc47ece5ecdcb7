namespace Jalvivex.ClientTerminal.Part.ChartOrderSettingsControl
{
    using Jalvivex.ClientTerminal.Framework.Manager;
    using Jalvivex.ClientTerminal.Part.ChartFormSciChart;

    /// <summary>
    /// Hands the chart window's settings to the order settings panel.
    /// </summary>
    public class ChartOrderSettingsPresenter : IDisposablePresenter
    {
        private readonly ChartOrderSettingsView view;

        public ChartOrderSettingsPresenter(ChartOrderSettingsView view)
        {
            this.view = view;
        }

        public void ApplySettings(IChartFormSettingsFrontend settings)
        {
            view.ViewModel.ApplySettings(settings);
        }

        public void HandleViewDestroyed()
        {
            view.ViewModel.Dispose();
        }
    }
}
