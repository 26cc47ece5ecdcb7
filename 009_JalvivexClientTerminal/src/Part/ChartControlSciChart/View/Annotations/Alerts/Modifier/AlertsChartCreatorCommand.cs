using System;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier
{
    /// <summary>
    /// Creates an alert at the level under the pointer: above the last price it is blue, below it
    /// red.
    /// </summary>
    public class AlertsChartCreatorCommand : ICommand
    {
        private readonly AlertsChartCreatorViewModel viewModel;

        public AlertsChartCreatorCommand(AlertsChartCreatorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => viewModel.CreateAlert(viewModel.IsBlue ? AlertCategory.Blue : AlertCategory.Red);
    }
}
