using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Jalvivex.ClientTerminal.Part.WindowCrashDialog
{
	/// <summary>
	/// Places a dialog over the middle of another window, by their screen rectangles.
	/// </summary>
	public static class DialogCenteringService
	{
		/// <summary>
		/// The window's screen rectangle; null when there is no window or its rectangle can't be read.
		/// </summary>
		public static Rectangle? GetWindowRect(IntPtr handle)
		{
			if (handle == IntPtr.Zero || !GetWindowRect(handle, out var rect))
				return null;
			return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
		}

		/// <summary>
		/// Moves the window, keeping its size, so that its centre is the centre of ownerRect.
		/// </summary>
		public static void CenterWindow(IntPtr handle, Rectangle ownerRect)
		{
			var own = GetWindowRect(handle);
			if (!own.HasValue)
				return;
			int x = ownerRect.Left + (ownerRect.Width - own.Value.Width) / 2;
			int y = ownerRect.Top + (ownerRect.Height - own.Value.Height) / 2;
			SetWindowPos(handle, IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
		}

		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_NOACTIVATE = 0x0010;

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int Left, Top, Right, Bottom;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
	}
}
