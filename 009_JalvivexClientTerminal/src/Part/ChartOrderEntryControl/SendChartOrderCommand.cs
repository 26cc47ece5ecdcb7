using System;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    /// <summary>
    /// Sends the order of the kind given as the parameter: a ChartOrderType or its name.
    /// </summary>
    public class SendChartOrderCommand : SimpleDelegateCommand
    {
        public SendChartOrderCommand(ChartOrderEntryViewModel viewModel)
            : base((sender, parameter) => viewModel.SendOrder((ChartOrderType)Enum.Parse(typeof(ChartOrderType), parameter.ToString())))
        {
        }
    }
}
