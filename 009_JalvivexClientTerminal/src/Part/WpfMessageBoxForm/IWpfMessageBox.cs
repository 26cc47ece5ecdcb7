/*
 * A message box window that raises DialogResultChanging and, being an IWin32Window, can act as a
 * Windows Forms owner.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Part.WpfMessageBoxForm
{
    public interface IWpfMessageBox : IWin32Window
    {
        event EventHandler<DialogResultEventArgs> DialogResultChanging;
    }
}
