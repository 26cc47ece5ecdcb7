/*
 * Immutable description of one message-box button: its caption, the Windows Forms DialogResult it
 * stands for, the command to run, and whether it acts as the default or cancel button. All values
 * are fixed in the constructor and exposed through read-only properties, so a button's role cannot
 * change after creation.
 */
using System.Windows.Forms;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.WpfMessageBoxForm
{
    public class WpfMessageBoxButtonViewModel
    {
        private readonly string caption;
        private readonly DialogResult dialogResult;
        private readonly ICommand command;
        private readonly bool isDefault;
        private readonly bool isCancel;

        public WpfMessageBoxButtonViewModel(string caption, DialogResult dialogResult, ICommand command, bool isDefault, bool isCancel)
        {
            this.command = command;
            this.caption = caption;
            this.dialogResult = dialogResult;
            this.isDefault = isDefault;
            this.isCancel = isCancel;
        }

        public string Caption
        {
            get { return caption; }
        }

        public DialogResult DialogResult
        {
            get { return dialogResult; }
        }

        public ICommand Command
        {
            get { return command; }
        }

        public bool IsDefault
        {
            get { return isDefault; }
        }

        public bool IsCancel
        {
            get { return isCancel; }
        }
    }
}
