/*
 * Adapts two delegates into a WPF ICommand: Execute runs CommandAction, and CanExecute defers to
 * CanExecuteFunc, which WPF re-queries whenever CommandManager raises RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.NotifyIcon
{
    public class DelegateCommand : ICommand
    {
        public Action CommandAction { get; set; }

        public Func<bool> CanExecuteFunc { get; set; }

        public void Execute(object parameter)
        {
            CommandAction();
        }

        public bool CanExecute(object parameter)
        {
            // With no CanExecuteFunc set, the command is always enabled.
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
