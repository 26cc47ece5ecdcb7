using System.Runtime.InteropServices;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky
{
    /// <summary>
    /// The native RECT passed with WM_MOVING and WM_SIZING: edges in screen pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Setting a size moves the right or bottom edge and keeps the left and top.
        /// </summary>
        public int Width { get => Right - Left; set => Right = Left + value; }

        public int Height { get => Bottom - Top; set => Bottom = Top + value; }

        public static explicit operator System.Drawing.Rectangle(Rect rect) =>
            System.Drawing.Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }
}
