using System;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Commands
{
    /// <summary>
    /// ICommand over two delegates; without a can-execute delegate the command is always enabled.
    /// </summary>
    public class SimpleDelegateCommand : ICommand
    {
        private readonly CommandExecuteHandler execute;
        private readonly CommandCanExecuteHandler canExecute;

        public SimpleDelegateCommand(CommandExecuteHandler execute, CommandCanExecuteHandler canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute == null || canExecute(this, parameter);

        public void Execute(object parameter) => execute(this, parameter);

        /// <summary>
        /// Tells bound controls to ask CanExecute again.
        /// </summary>
        public void SignalCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
