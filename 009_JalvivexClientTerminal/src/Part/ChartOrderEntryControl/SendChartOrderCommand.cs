using System;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    /// <summary>
    /// Sends the order of the kind given as the parameter: a ChartOrderType or its name.
    /// </summary>
    public class SendChartOrderCommand : ICommand
    {
        private readonly ChartOrderEntryViewModel viewModel;

        public SendChartOrderCommand(ChartOrderEntryViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => viewModel.SendOrder((ChartOrderType)Enum.Parse(typeof(ChartOrderType), parameter.ToString()));
    }
}
