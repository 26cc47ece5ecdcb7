using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier
{
    /// <summary>
    /// Creates an alert at the level under the pointer: above the last price it is blue, below it
    /// red.
    /// </summary>
    public class AlertsChartCreatorCommand : SimpleDelegateCommand
    {
        public AlertsChartCreatorCommand(AlertsChartCreatorViewModel viewModel)
            : base((sender, parameter) => viewModel.CreateAlert(viewModel.IsBlue ? AlertCategory.Blue : AlertCategory.Red))
        {
        }
    }
}
