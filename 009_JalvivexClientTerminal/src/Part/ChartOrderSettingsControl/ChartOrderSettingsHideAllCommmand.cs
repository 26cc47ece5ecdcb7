namespace Jalvivex.ClientTerminal.Part.ChartOrderSettingsControl
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Hides every trading line on the chart: orders, positions, alerts and yesterday's close.
    /// Does nothing before settings are applied.
    /// </summary>
    public class ChartOrderSettingsHideAllCommmand : ICommand
    {
        private readonly ChartOrderSettingsViewModel viewModel;

        public ChartOrderSettingsHideAllCommmand(ChartOrderSettingsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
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
