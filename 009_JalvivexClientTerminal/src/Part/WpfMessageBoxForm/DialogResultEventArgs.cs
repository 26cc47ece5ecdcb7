/*
 * Event data pairing a Windows Forms DialogResult with a Cancel flag, which stays false until a
 * handler sets it.
 */
using System;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Part.WpfMessageBoxForm
{
    public class DialogResultEventArgs : EventArgs
    {
        private readonly DialogResult dialogResult;

        public DialogResultEventArgs(DialogResult dialogResult)
        {
            this.dialogResult = dialogResult;
        }

        public DialogResult DialogResult
        {
            get { return dialogResult; }
        }

        public bool Cancel { get; set; }
    }
}
