namespace Jalvivex.ClientTerminal.Part.ChartOrderSettingsControl
{
    using Jalvivex.ClientTerminal.Framework.Wpf.Commands;

    /// <summary>
    /// Hides every trading line on the chart: orders, positions, alerts and yesterday's close.
    /// Does nothing before settings are applied.
    /// </summary>
    public class ChartOrderSettingsHideAllCommmand : SimpleDelegateCommand
    {
        public ChartOrderSettingsHideAllCommmand(ChartOrderSettingsViewModel viewModel)
            : base((sender, parameter) => HideAll(viewModel))
        {
        }

        private static void HideAll(ChartOrderSettingsViewModel viewModel)
        {
            var chartSettings = viewModel.Settings?.ChartSettings;
            if (chartSettings == null)
            {
                return;
            }
            chartSettings.IsOrderAnnotationVisible = false;
            chartSettings.IsPositionAnnotationVisible = false;
            chartSettings.IsAlertsAnnotationVisible = false;
            chartSettings.IsYesterdayCloseAnnotationVisible = false;
        }
    }
}
