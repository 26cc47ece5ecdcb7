using Jalvivex.ClientTerminal.Framework.Wpf.Commands;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
    /// <summary>
    /// Uploads a file of the type given as the command parameter to the selected execution server.
    /// </summary>
    public class LoadFileCommand : SimpleDelegateCommand
    {
        public LoadFileCommand(ExecutionServerSettingsControlViewModel viewModel)
            : base((sender, parameter) => viewModel.LoadFile((FileTypeParameter)parameter))
        {
        }
    }
}
