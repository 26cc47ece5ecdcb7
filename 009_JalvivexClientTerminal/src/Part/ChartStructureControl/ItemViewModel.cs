/*
 * Abstract base for displayed items that expose text, icon colour, icon type and a delete command.
 * The command's execute and can-execute checks are routed to the subclass's OnDeleteCommand and
 * CanDelete. Dispose forwards to OnDispose, and ToString returns Text.
 */
using System;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    public abstract class ItemViewModel : AutoNotifyBaseClass, IDisposable
    {
        private readonly SimpleDelegateCommand deleteCommand;

        protected ItemViewModel()
        {
            // The command reads CanDelete only when asked, so a subclass whose CanDelete changes
            // must call SignalCanDeleteChanged to refresh bound buttons.
            this.deleteCommand = new SimpleDelegateCommand(
                (s, e) => OnDeleteCommand(),
                (s, e) => CanDelete);
        }
        
        public abstract string Text { get; }

        public abstract System.Windows.Media.Color IconColor { get; }

        public abstract ItemIconType IconType { get; }

        public abstract bool CanDelete { get; }

        protected abstract void OnDeleteCommand();
        protected abstract void OnDispose();

        public virtual void Dispose()
        {
            this.OnDispose();
        }

        public virtual bool ExpandingNeeded { get; set; }

        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                return this.deleteCommand;
            }
        }

        protected void SignalCanDeleteChanged()
        {
            this.deleteCommand.SignalCanExecuteChanged();
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
