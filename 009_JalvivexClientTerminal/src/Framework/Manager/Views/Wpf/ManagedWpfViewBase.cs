/*
 * Adapts a WPF Window to the IWindowView contract that presenters use. WPF overrides and a hook on
 * the window procedure for WM_ACTIVATE are turned into Windows Forms-style events: Load, Shown,
 * HandleCreated, Minimized, Restored, closing, visibility and activation. Reads from other threads
 * (handle, visibility, window state) return fields refreshed on the window's thread, while setters
 * and activation calls from other threads are queued on the window's dispatcher. Key presses are
 * folded into a Windows Forms Keys value with modifiers and offered to HotkeyPressed before the
 * window handles them. A subclass lets the window be dragged by any point while chosen modifiers
 * are held.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;
using Jalvivex.ClientTerminal.Framework.Wpf;
using WinFormsDialogResult = System.Windows.Forms.DialogResult;
using FormWindowState = System.Windows.Forms.FormWindowState;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Keys = System.Windows.Forms.Keys;
using WpfWindowState = System.Windows.WindowState;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf
{
    /// <summary>
    /// WPF window that a managed presenter drives through IWindowView: Windows Forms-like events and
    /// state, dispatcher marshalling, and key presses passed on as hotkeys.
    /// </summary>
    public class ManagedWpfViewBase : Window, IWindowView
    {
        /// <summary>
        /// The low word of WM_ACTIVATE's wParam is 0 for inactive, 1 for active and 2 for activated
        /// by a mouse click; only 0 and 2 are told apart below.
        /// </summary>
        private const int WM_ACTIVATE = 0x0006, WA_INACTIVE = 0, WA_CLICKACTIVE = 2;

        /// <summary>
        /// Read once, when the view is built, and handed out unchanged by BgThread.
        /// </summary>
        private readonly SynchronizedDispatcherThreadEx bgThread;
        /// <summary>
        /// Zero until OnSourceInitialized runs, so IsHandleCreated is false and off-thread Handle
        /// reads give zero until then.
        /// </summary>
        private IntPtr cachedHandle;
        /// <summary>
        /// Written only at the end of OnStateChanged, so during that call it still holds the
        /// previous state. It starts as Normal, the enum's default, and also answers WindowState
        /// reads from other threads.
        /// </summary>
        private WpfWindowState lastState;
        /// <summary>
        /// Makes Shown fire once even if ContentRendered is raised again later.
        /// </summary>
        private bool shown;
        /// <summary>
        /// Copy of IsVisible kept on the window's thread for Visible reads made off that thread.
        /// </summary>
        private bool visible;

        public ManagedWpfViewBase()
        {
            // The view is created on its window's UI thread, where the presenter threads are registered.
            this.bgThread = ThreadPresenterService.GetCurrentBackgroundThread();
            // WasShownBefore is set before OnLoad, so Load handlers already see it as true.
            this.Loaded += (s, e) => { this.WasShownBefore = true; this.OnLoad(); };
            this.ContentRendered += (s, e) =>
            {
                if (this.shown) return;
                this.shown = true;
                this.OnShown();
            };
            // The cache is written before VisibleChanged is raised, so a handler reading Visible
            // from any thread sees the new value.
            this.IsVisibleChanged += (s, e) => { this.visible = (bool)e.NewValue; this.VisibleChanged?.Invoke(this, EventArgs.Empty); };
        }

        public SynchronizedDispatcherThreadEx BgThread => this.bgThread;

        /// <summary>
        /// Becomes true when the window first loads, so the load applies its saved position, size and state.
        /// </summary>
        public bool WasShownBefore { get; private set; }

        public bool HasCustomChrome => WindowChrome.GetWindowChrome(this) != null;

        /// <summary>
        /// On the window's thread this asks WPF directly, which gives zero until the window's
        /// source exists.
        /// </summary>
        public IntPtr Handle => this.InvokeRequired ? this.cachedHandle : new WindowInteropHelper(this).Handle;

        public IntPtr CachedHandle => this.cachedHandle;

        public bool IsHandleCreated => this.cachedHandle != IntPtr.Zero;

        public bool InvokeRequired => !this.Dispatcher.CheckAccess();

        public bool Visible
        {
            // Off the window's thread the visibility last seen there is answered, as the handle is.
            get { return this.InvokeRequired ? this.visible : this.IsVisible; }
            // Off the window's thread the change is only queued and the call returns at once, so a
            // read right after may still give the old value.
            set { if (this.InvokeRequired) this.BeginInvoke(new Action(() => this.Visible = value)); else if (value) this.Show(); else this.Hide(); }
        }

        /// <summary>
        /// The window state in Windows Forms terms, as window settings store it.
        /// </summary>
        public new FormWindowState WindowState
        {
            get
            {
                // Off the window's thread the state last seen there is answered.
                var state = this.InvokeRequired ? this.lastState : base.WindowState;
                // Any WPF state other than Minimized and Maximized is reported as Normal.
                return state == WpfWindowState.Minimized ? FormWindowState.Minimized : state == WpfWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal;
            }
            // Queued like the Visible setter when called off the window's thread; Normal is the
            // fallback for any other Forms state.
            set { if (this.InvokeRequired) this.BeginInvoke(new Action(() => this.WindowState = value)); else base.WindowState = value == FormWindowState.Minimized ? WpfWindowState.Minimized : value == FormWindowState.Maximized ? WpfWindowState.Maximized : WpfWindowState.Normal; }
        }

        public event EventHandler HandleCreated;
        public event EventHandler Load;
        public event EventHandler Shown;
        public event EventHandler<EventArgs> Minimized;
        public event EventHandler<EventArgs> Restored;
        public event Action<IWindowOperations, bool> WmActivated;
        public event EventHandler WmDeactivated;
        public event EventHandler VisibleChanged;
        public event System.Windows.Forms.FormClosedEventHandler FormClosed;
        public event System.Windows.Forms.FormClosingEventHandler FormClosing;
        public event HotkeyPressedEventHandler HotkeyPressed;

        protected virtual void OnLoad() => this.Load?.Invoke(this, EventArgs.Empty);

        protected virtual void OnShown() => this.Shown?.Invoke(this, EventArgs.Empty);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle is cached before HandleCreated is raised, so handlers already see
            // IsHandleCreated true, and other threads get a real handle from then on.
            this.cachedHandle = this.Handle;
            HwndSource.FromHwnd(this.cachedHandle)?.AddHook(this.WndProc);
            this.HandleCreated?.Invoke(this, EventArgs.Empty);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_ACTIVATE)
            {
                // Only the low 16 bits count: a wParam of 0x00010002 gives 2, so WmActivated is
                // raised with true for a click activation.
                var state = (int)wParam.ToInt64() & 0xFFFF;
                if (state == WA_INACTIVE)
                    this.WmDeactivated?.Invoke(this, EventArgs.Empty);
                else
                    this.WmActivated?.Invoke(this, state == WA_CLICKACTIVE);
            }
            // The handled flag is left false and zero returned, so WPF and the default window
            // procedure still process every message; the hook only watches.
            return IntPtr.Zero;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // Minimized fires on entering the minimized state; Restored fires on leaving it for
            // Normal or Maximized, judged by the state stored on the previous call.
            if (base.WindowState == WpfWindowState.Minimized)
                this.Minimized?.Invoke(this, EventArgs.Empty);
            else if (this.lastState == WpfWindowState.Minimized)
                this.Restored?.Invoke(this, EventArgs.Empty);
            // Stored after the comparison above, which needs the old value.
            this.lastState = base.WindowState;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The reason is always UserClosing whatever caused the close; Cancel starts as WPF's
            // Closing handlers left it.
            var args = new System.Windows.Forms.FormClosingEventArgs(System.Windows.Forms.CloseReason.UserClosing, e.Cancel);
            this.FormClosing?.Invoke(this, args);
            // Copied back, so a FormClosing handler can cancel the close or let it go on.
            e.Cancel = args.Cancel;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.FormClosed?.Invoke(this, new System.Windows.Forms.FormClosedEventArgs(System.Windows.Forms.CloseReason.UserClosing));
        }

        /// <summary>
        /// The key with its modifiers is offered as a hotkey; a handled hotkey consumes the key.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // While Alt is held WPF reports Key.System and puts the real key in SystemKey, so
            // Alt+F arrives here as F.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            // The WPF key becomes its virtual-key code, which is the Forms Keys value; Ctrl+S
            // becomes Keys.S | Keys.Control.
            var keys = (Keys)KeyInterop.VirtualKeyFromKey(key);
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) keys |= Keys.Shift;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) keys |= Keys.Control;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) keys |= Keys.Alt;
            // A handled hotkey sets Handled, so the key goes no further to the focused element.
            if (this.OnHotkeyPressed(keys))
                e.Handled = true;
            else
                base.OnPreviewKeyDown(e);
        }

        protected virtual bool OnHotkeyPressed(Keys keyData)
        {
            // With no subscriber this is false; with several, C# returns only the last handler's
            // result.
            return this.HotkeyPressed?.Invoke(keyData) ?? false;
        }

        public void SetOwnerHandle(IntPtr ownerHandle)
        {
            // Off the window's thread the owner is set later on the dispatcher, not before this
            // call returns.
            if (this.InvokeRequired)
                this.BeginInvoke(new Action<IntPtr>(this.SetOwnerHandle), ownerHandle);
            else
                new WindowInteropHelper(this).Owner = ownerHandle;
        }

        /// <summary>
        /// No dispatcher check here, unlike the setters above, so this and Restore must run on the
        /// window's thread.
        /// </summary>
        public void Minimize() => base.WindowState = WpfWindowState.Minimized;

        public void Restore() => base.WindowState = WpfWindowState.Normal;

        /// <summary>
        /// Blocks the caller until the delegate has run on the window's thread or the timeout
        /// passes, 10 seconds by default.
        /// </summary>
        public object Invoke(Delegate method, int msTimeout = 10000, params object[] args) =>
            this.Dispatcher.Invoke(method, TimeSpan.FromMilliseconds(msTimeout), args);

        /// <summary>
        /// The DispatcherOperation's task serves as the IAsyncResult.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, params object[] args) =>
            this.Dispatcher.BeginInvoke(method, DispatcherPriority.Normal, args).Task;

        /// <summary>
        /// Send is the highest dispatcher priority, so this runs before work queued at Normal.
        /// </summary>
        public IAsyncResult BeginInvokeHighPriority(Delegate method, params object[] args) =>
            this.Dispatcher.BeginInvoke(method, DispatcherPriority.Send, args).Task;

        public void BringToFrontWithoutFocus()
        {
            // An insert-after handle of zero is HWND_TOP; the flags keep size and position and
            // stop the window from being activated.
            SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
        }

        public void ActivateView() => this.ActivateView(true);

        /// <summary>
        /// Shows and restores the window; without stealFocus it is only brought to the front. The first show, made
        /// outside a dispatcher loop, runs this thread's dispatcher until the window closes or the dispatcher shuts down.
        /// Called from another thread, it is queued on the window's dispatcher.
        /// </summary>
        public void ActivateView(bool stealFocus)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(this.ActivateView), stealFocus);
                return;
            }
            if (!this.IsVisible)
            {
                // Set before Show, so a show without stealFocus does not take the focus.
                this.ShowActivated = stealFocus;
                this.Show();
            }
            if (base.WindowState == WpfWindowState.Minimized)
                this.Restore();
            if (stealFocus)
                this.Activate();
            else
                this.BringToFrontWithoutFocus();
            if (WpfDispatcherUtils.IsInsideDispatcher())
                return;
            var frame = new DispatcherFrame();
            // Each call made outside a dispatcher loop adds its own Closed handler to end its
            // frame.
            this.Closed += (s, e) => frame.Continue = false;
            // Runs this thread's message loop here until the frame's Continue becomes false.
            Dispatcher.PushFrame(frame);
        }

        WinFormsDialogResult IActivatableView.ShowDialog() => ((IActivatableView)this).ShowDialog(null);

        WinFormsDialogResult IActivatableView.ShowDialog(IWin32Window parent)
        {
            if (parent != null)
                this.SetOwnerHandle(parent.Handle);
            var result = this.ShowDialog();
            // true maps to OK, false to Cancel and null to None.
            return result == true ? WinFormsDialogResult.OK : result == false ? WinFormsDialogResult.Cancel : WinFormsDialogResult.None;
        }

        /// <summary>
        /// Hides the caption icon once the window handle exists.
        /// </summary>
        protected void RemoveIcon()
        {
            // Only subscribes, so it must be called before the handle is made, such as in a
            // constructor; after SourceInitialized has fired it has no effect.
            this.SourceInitialized += (s, e) =>
            {
                var handle = this.Handle;
                // WS_EX_DLGMODALFRAME gives the caption a frame with no icon.
                SetWindowLong(handle, GWL_EXSTYLE, GetWindowLong(handle, GWL_EXSTYLE) | WS_EX_DLGMODALFRAME);
                // wParam 0 clears the small icon and 1 the big one, so neither is drawn.
                SendMessage(handle, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
                SendMessage(handle, WM_SETICON, new IntPtr(1), IntPtr.Zero);
                // SWP_FRAMECHANGED makes the window apply and redraw its changed frame style
                // without moving, sizing or reordering it.
                SetWindowPos(handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);
            };
        }

        /// <summary>
        /// Win32 values for the extended style index, the modal-frame style and WM_SETICON.
        /// </summary>
        private const int GWL_EXSTYLE = -20, WS_EX_DLGMODALFRAME = 0x1, WM_SETICON = 0x80;
        /// <summary>
        /// Win32 SetWindowPos flags, combined as bits.
        /// </summary>
        private const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOZORDER = 0x4, SWP_NOACTIVATE = 0x10, SWP_FRAMECHANGED = 0x20;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }

    /// <summary>
    /// A managed window that can be dragged by any point while the activation modifiers are held.
    /// </summary>
    public class WpfViewMovableWithMouse : ManagedWpfViewBase, IViewMovableWithMouse
    {
        public bool MoveViewWithMouse { get; set; }

        public ModifierKeys ActivationModifiers { get; set; }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // The modifiers must match exactly: with ActivationModifiers None a plain left click
            // drags, and holding Ctrl+Shift does not match Ctrl.
            if (this.MoveViewWithMouse && !e.Handled && Keyboard.Modifiers == this.ActivationModifiers)
            {
                this.DragMove();
                // Marking the press handled stops the click from reaching the element under the
                // cursor.
                e.Handled = true;
            }
        }
    }
}
