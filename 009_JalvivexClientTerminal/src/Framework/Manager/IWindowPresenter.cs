/*
 * Base of window presenters: window operations, a WinForms owner handle, activation, and two
 * dispatcher threads, one for the UI and one for background work.
 */
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public interface IWindowPresenter
        : IWindowOperations, IWin32Window, IActivatableView
    {
        SynchronizedDispatcherThreadEx UIThread { get; }
        SynchronizedDispatcherThreadEx BgThread { get; }
    }
}
