/*
 * Intercepts a window's move, size, close and non-client mouse-down messages, either by
 * subclassing a Win32 handle through NativeWindow or by hooking a WPF HwndSource. Both routes feed
 * HandleMessage. For a move or size, it reads the proposed rectangle from lParam and, on the first
 * message of a drag, stores it together with the cursor's offset into it. A subclass reshapes the
 * rectangle in DeformRect, and the result is written back. A non-client mouse-down clears the
 * stored state for the next drag.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Interop;
using Point = System.Drawing.Point;
using SDRectangle = System.Drawing.Rectangle;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky
{
    public abstract class StickyWindowBase : NativeWindow
    {
        #region Constructors

        protected StickyWindowBase()
        {
        }

        /// <summary>
        /// A handle owned by WPF gets a hook on its HwndSource; any other handle is subclassed with
        /// AssignHandle, so its messages arrive through WndProc instead.
        /// </summary>
        protected StickyWindowBase(IntPtr handle)
        {
            var source = HwndSource.FromHwnd(handle);
            if (source == null)
            {
                AssignHandle(handle);
            }
            else
            {
                source.AddHook(WpfWndProc);
            }
        }

        #endregion

        #region Windows Messages

        /// <summary>
        /// Standard Win32 message ids. For WM_SIZING and WM_MOVING, lParam points to the proposed
        /// screen rectangle, which may be edited in place.
        /// </summary>
        const int WM_SIZING = 0x214;
        const int WM_MOVING = 0x216;
        const int WM_NCLBUTTONDOWN = 0xA1;
        const int WM_CLOSE = 0x10;

        #endregion

        private bool stickOnResize = true;
        private bool stickOnMove = true;

        #region Message Handlers

        /// <summary>
        /// Messages that HandleMessage consumes are not passed on to the default procedure.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (!HandleMessage(ref m))
            {
                base.WndProc(ref m);
            }
        }

        public bool StickOnResize { get => stickOnResize; set => stickOnResize = value; }
        public bool StickOnMove { get => stickOnMove; set => stickOnMove = value; }

        public event Action<Message> CloseWindowCalled;

        /// <summary>
        /// When HandleMessage returns false, handled stays unset and WPF keeps processing; when it
        /// returns true, the message's Result is returned as set by HandleMessage.
        /// </summary>
        IntPtr WpfWndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            var m = new Message { HWnd = hwnd, Msg = msg, WParam = wparam, LParam = lparam, Result = IntPtr.Zero };

            if (!HandleMessage(ref m))
            {
                return IntPtr.Zero;
            }

            handled = true;
            return m.Result;
        }

        void DoSizing(ref Message m, SizingWindowSide side)
        {
            //convert the LParam of the message to a Rect
            var rect = (Rect)Marshal.PtrToStructure(m.LParam, typeof(Rect));
            // Only the first rectangle after a mouse-down is stored; later calls return early, so
            // InitialWindowRect stays fixed for the whole drag.
            HandleWindowRect((SDRectangle)rect);

            rect = DeformRect(rect, side);

            // Writing the changed rectangle back into lParam makes the system use it for the move
            // or resize.
            Marshal.StructureToPtr(rect, m.LParam, false);
        }

        public virtual bool HandleMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_MOVING:
                    if (!stickOnMove)
                    {
                        return false;
                    }

                    DoSizing(ref m, SizingWindowSide.All);
                    return true;

                case WM_SIZING:
                    if (!stickOnResize)
                    {
                        return false;
                    }

                    // wParam holds the edge being dragged and is cast directly to
                    // SizingWindowSide; moves use SizingWindowSide.All instead.
                    DoSizing(ref m, (SizingWindowSide)(uint)(int)m.WParam);
                    return true;

                // The close message is consumed whether or not CloseWindowCalled has subscribers,
                // so the default close does not run and closing is left to the handlers.
                case WM_CLOSE:
                    CloseWindowCalled?.Invoke(m);
                    return true;

                // The low and high 16 bits of lParam are screen X and Y; casting through short
                // keeps negative coordinates on monitors left of or above the primary one. The
                // break falls through to return false, so default processing still starts the
                // drag.
                case WM_NCLBUTTONDOWN:
                    //save the position of the mouse
                    var screenPoint = new Point((short)(int)m.LParam, (short)((int)m.LParam >> 16));
                    OnLeftButtonDown(screenPoint);
                    break;
            }

            return false;
        }

        /// <summary>
        /// Drag state: cursor at mouse-down, first rectangle seen, and the cursor's offset from
        /// that rectangle's top-left. A mouse-down resets it, and the next move or size message
        /// fills it.
        /// </summary>
        Point? mousePoint;
        SDRectangle? windowRect;
        Point? relativeMousePoint;

        void OnLeftButtonDown(Point screenPoint)
        {
            mousePoint = screenPoint;
            windowRect = null;
            relativeMousePoint = null;
        }

        void HandleWindowRect(SDRectangle rect)
        {
            if (windowRect != null)
            {
                return;
            }

            // Without a recorded mouse-down, the current cursor position is used as the anchor.
            if (mousePoint == null)
            {
                mousePoint = Cursor.Position;
            }

            windowRect = rect;
            relativeMousePoint = new Point(mousePoint.Value.X - windowRect.Value.Left, mousePoint.Value.Y - windowRect.Value.Top);
        }

        protected abstract Rect DeformRect(Rect windowRectInPixels, SizingWindowSide side);

        /// <summary>
        /// Throws until the first move or size message of a drag has been handled. DoSizing stores
        /// the rectangle before calling DeformRect, so reading it there does not throw.
        /// </summary>
        public SDRectangle InitialWindowRect
        {
            get
            {
                if (windowRect == null)
                {
                    throw new InvalidOperationException("InitialWindowRect is available only when moving/sizing operation is in progress.");
                }

                return windowRect.Value;
            }
        }

        public Point RelativeMousePoint
        {
            get
            {
                if (relativeMousePoint == null)
                {
                    throw new InvalidOperationException("RelativeMousePoint is available only when moving/sizing operation is in progress.");
                }

                return relativeMousePoint.Value;
            }
        }

        #endregion

    }
}
