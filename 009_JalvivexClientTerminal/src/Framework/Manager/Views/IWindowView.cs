/*
 * A full window view: window operations and hotkeys, plus a title, Windows Forms closing events
 * and the BgThread dispatcher thread.
 */
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
    public interface IWindowView : IWindowOperations, IHotkeySource
    {
        string Title { get; set; }
        event FormClosedEventHandler FormClosed;
        event FormClosingEventHandler FormClosing;
        SynchronizedDispatcherThreadEx BgThread { get; }
    }
}
