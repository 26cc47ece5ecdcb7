using Jalvivex.ClientTerminal.Framework.Wpf.Commands;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray
{
    /// <summary>
    /// Opens the alert history and marks every alert seen.
    /// </summary>
    public class ShowAllUnviewedCommand : SimpleDelegateCommand
    {
        public ShowAllUnviewedCommand(AlertsTrayViewModel viewModel)
            : base((sender, parameter) => viewModel.ShowAllUnviewed())
        {
        }
    }

    /// <summary>
    /// Marks the alert on display seen and moves on to the next unseen one.
    /// </summary>
    public class SetViewedCommand : SimpleDelegateCommand
    {
        public SetViewedCommand(AlertsTrayViewModel viewModel)
            : base((sender, parameter) => viewModel.SetViewed())
        {
        }
    }
}
