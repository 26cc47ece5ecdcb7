/*
 * Turns on file-system compression for an open file by sending the FSCTL_SET_COMPRESSION control
 * code through the Windows DeviceIoControl call.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Jalvivex.ClientTerminal.Framework {
	
	public static class FileUtil {

		private const int FSCTL_SET_COMPRESSION = 0x9C040;
		private const short COMPRESSION_FORMAT_DEFAULT = 1;
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern int DeviceIoControl(SafeFileHandle hDevice, int dwIoControlCode, ref short lpInBuffer, int nInBufferSize, System.IntPtr lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, System.IntPtr lpOverlapped);

		public static bool EnableCompression(SafeFileHandle handle) {
			int lpBytesReturned = 0;
			short buffer = COMPRESSION_FORMAT_DEFAULT;
			// The input is the 2-byte compression format, and there is no output buffer. A nonzero
			// return means success. Because SetLastError is set, the cause of a failure can be
			// read with Marshal.GetLastWin32Error.
			return DeviceIoControl(handle, FSCTL_SET_COMPRESSION, ref buffer, 2, System.IntPtr.Zero, 0, ref lpBytesReturned, System.IntPtr.Zero) != 0;
		}
	}

}
