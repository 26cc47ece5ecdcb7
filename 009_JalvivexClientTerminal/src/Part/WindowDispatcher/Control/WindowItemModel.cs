using System;
using System.Runtime.InteropServices;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Common.Utils.Environment;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher.Control
{
	/// <summary>
	///   Represents a window item in dispatcher to be shown in list and acts as DataContext of window list sub-controls.
	/// </summary>
	public class WindowItemModel : AutoNotifyBaseClass, IDisposable
	{
		/// <summary>Gets the window represented by this model.</summary>
		public IManagedPresenter Window
		{
			get { return window; }
		}

		[DllImport("kernel32.dll", SetLastError=true)]
		private static extern bool GetThreadTimes(IntPtr hThread, out long lpCreationTime, out long lpExitTime, out long lpKernelTime, out long lpUserTime);

		public WindowItemModel(IManagedPresenter window)
		{
			this.window = window;
			long lpCreationTime;
			long lpExitTime;
			long lpKernelTime;
			long lpUserTime;

			// Takes the starting CPU time of the window's UI thread so the first UpdateCpuUsage
			// measures from construction.
			GetThreadTimes(window.UIThread.NativeThreadHandle.DangerousGetHandle(), out lpCreationTime, out lpExitTime, out lpKernelTime, out lpUserTime);
			prevTime = lpKernelTime + lpUserTime;
			prevTicks = Environment.TickCount;
			window.CaptionChanged += OnWindowCaptionChanged;
		}

		public void UpdateCpuUsage()
		{
			long lpCreationTime;
			long lpExitTime;
			long lpKernelTime;
			long lpUserTime;

			// Any failure reading the thread handle leaves the previous values and CpuUsage
			// unchanged.
			try
			{
				GetThreadTimes(window.UIThread.NativeThreadHandle.DangerousGetHandle(), out lpCreationTime, out lpExitTime, out lpKernelTime, out lpUserTime);
			}
			catch
			{
				return;
			}
			long currentTime = lpKernelTime + lpUserTime;
			int currentTicks = Environment.TickCount;
			// The helper takes both tick values so the elapsed span survives TickCount wrapping
			// around.
			int ticksPassed = OperatingSystemEnvironment.GetTickCount32Past(prevTicks, currentTicks);
			long timePassed = currentTime - prevTime;

			prevTicks = currentTicks;
			prevTime = currentTime;

			// GetThreadTimes counts in 100 ns units, 10000 per millisecond. Example: 3,000,000
			// units over 1500 ms is 3,000,000 / 15,000,000 * 100 = 20%. Zero elapsed ticks gives
			// infinity or NaN, not an exception.
			cpuUsage = timePassed / ((double)ticksPassed * 10000) * 100;
			RaisePropertyChanged("CpuUsage");
		}

		private void OnWindowCaptionChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged("Caption");
		}

		/// <summary>Gets full window title (combination of window type and window caption).</summary>
		public string Caption
		{
			// Without a window type only the caption is shown, with no prefix.
			get { return (window.WindowType != null ? window.WindowType + ": " : "") + window.Caption; }
		}

		/// <summary>Gets CPU usage between this and previously called <see cref="UpdateCpuUsage"/> or created moment.</summary>
		public double CpuUsage
		{
			get { return cpuUsage; }
		}

		private readonly IManagedPresenter window;
		private long prevTime;
		private int prevTicks;
		private double cpuUsage;

		/// <summary>Releases all resources of current instance.</summary>
		public virtual void Dispose()
		{
			window.CaptionChanged -= OnWindowCaptionChanged;
		}
	}
}
