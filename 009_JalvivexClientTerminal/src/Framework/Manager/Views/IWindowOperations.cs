/*
 * Window contract that joins a Windows Forms window handle with lifecycle events, minimize and
 * restore, visibility and owner handle control. It also marshals calls onto the window's thread,
 * both synchronously and asynchronously.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views {
    public interface IWindowOperations : IWin32Window, IActivatableView
    {
        bool IsHandleCreated { get; }
        event EventHandler HandleCreated;
        event EventHandler Load;
        IntPtr CachedHandle { get; }
        void SetOwnerHandle(IntPtr ownerHandle);
        bool InvokeRequired { get; }
        FormWindowState WindowState { get; set; }
        bool Visible { get; set; }
        void Close();


        event EventHandler<EventArgs> Minimized;
        event EventHandler<EventArgs> Restored;
        event EventHandler Activated;
        event EventHandler Shown;
        void Minimize();
        void Restore();
        /// <summary>
        /// Unlike Control.Invoke, this synchronous call takes a timeout in milliseconds, 10000 by
        /// default, ahead of the params arguments.
        /// </summary>
        object Invoke (Delegate method, int msTimeout = 10000, params object[] args);
        IAsyncResult BeginInvoke (Delegate method, params object[] args);
        IAsyncResult BeginInvokeHighPriority (Delegate method, params object[] args);

        event Action<IWindowOperations, bool> WmActivated;
        event EventHandler WmDeactivated;
        event EventHandler VisibleChanged;
        void BringToFrontWithoutFocus();
    }
}
