/*
 * Delegate shapes for a command's can-execute test and its execute action, each given the sender
 * and the parameter.
 */
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Commands {
    public delegate bool CommandCanExecuteHandler(ICommand sender, object commandParameter);
    public delegate void CommandExecuteHandler(ICommand sender, object commandParameter);
}
