using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher.Control
{
	/// <summary>
	///   Represents an application window dispatcher to be used as a DataContext of corresponding WPF controls.
	/// </summary>
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class WindowDispatcherViewModel : AutoNotifyBaseClass, IDisposable
	{
		/// <summary>Occurs when window CPU usage time is updated.</summary>
		public event EventHandler CpuUpdated;

		protected virtual void OnCpuUpdated()
		{
			EventHandler handler = CpuUpdated;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Runs on the background refresher thread and polls every window's CPU time until Dispose
		/// sets stopRefresher.
		/// </summary>
		private void RefresherProc()
		{
			while (true)
			{
				// The collection is changed on the UI thread while this loop reads it without a
				// lock, so Count and the indexer may disagree.
				for (int i = 0; i < windows.Count; i++)
				{
					// Checked before every item, so Dispose never has to wait for a whole pass
					// over a long window list.
					if (stopRefresher)
						return;

					WindowItemModel windowItem;
					try
					{
						windowItem = windows[i];
					}
					catch
					{
						// Collection may change in the middle of iteration while
						// we are trying to get next item from window collection.
						// Just ignore and continue
						continue;
					}

					windowItem.UpdateCpuUsage();
				}

				if (stopRefresher)
					return;

				// Raised on the refresher thread, not the UI thread; handlers that touch controls
				// must marshal themselves.
				OnCpuUpdated();

				// Monitor.Wait instead of Thread.Sleep so PulseAll in Dispose wakes the thread at
				// once. A delay of int.MaxValue makes it wait indefinitely until pulsed.
				lock (cpuRefresherSync)
				{
					Monitor.Wait(cpuRefresherSync, cpuRefreshDelay);
				}
			}
		}

		/// <summary>
		///   Gets or sets refresh delay of CPU usage in milliseconds.
		///   By default, this delay is set to 1500 milliseconds, which means UI for CPU usage is updated once in 1.5 second.
		///   To disable refresh completelly, <see cref="int.MaxValue"/> can be used, and refresh may be forced via <see cref="WindowItemModel.UpdateCpuUsage"/>.
		/// </summary>
		/// <value>
		///   The CPU usage refresh delay in milliseconds.
		///   Default value is 1500 milliseconds.
		/// </value>
		public int CpuRefreshDelay
		{
			get { return cpuRefreshDelay; }
			set { cpuRefreshDelay = value; }
		}

		/// <summary>
		/// Runs the action inline when already on the UI thread, since ObservableCollection changes
		/// bound to WPF must happen there.
		/// </summary>
		private void RunInUI(Action action)
		{
			if (dispatcher.CheckAccess())
				action.Invoke();
			else
				dispatcher.Invoke(action, TimeSpan.FromMilliseconds(2500)); // timeout for safety reasons. Otherwise, it may lead to a deadlock in special conditions.
		}

		/// <summary>Gets the list of all open windows.</summary>
		public ObservableCollection<WindowItemModel> Windows
		{
			get { return windows; }
		}

		/// <summary>Gets or sets selected window.</summary>
		public virtual WindowItemModel SelectedWindow { get; set; }

		/// <summary>Sets close manager responsible for creation/closing of managed windows.</summary>
		/// <exception cref="InvalidOperationException">Close manager is set multiple times.</exception>
		public ICloseMinimizeManager CloseMinimizeManager
		{
			set
			{
				// Only one manager may be attached; a second one would double the windows and
				// subscriptions.
				if (closeMinimizeManager != null) throw new InvalidOperationException("You can not set close manager multiple times.");
				closeMinimizeManager = value;

				// Windows that already exist are copied in before subscribing, so only later
				// additions arrive through WindowAdded.
				for (int i = 0; i < closeMinimizeManager.WindowList.Count; i++)
				{
					var window = closeMinimizeManager.WindowList[i];
					RunInUI(delegate
					        	{
					        		windows.Add(new WindowItemModel(window));
					        	});
				}
				closeMinimizeManager.WindowAdded += OnCloseMinimizeManagerWindowAdded;
				closeMinimizeManager.WindowRemoved += OnCloseMinimizeManagerWindowRemoved;
			}
		}

		private void OnCloseMinimizeManagerWindowRemoved(object sender, WindowChangedEventArgs e)
		{
			// Searched off the UI thread, so the index captured for RemoveAt assumes no other
			// change to the list in between.
			for (int i = 0; i < windows.Count; i++)
			{
				WindowItemModel windowItem = windows[i];
				if (e.Window == windowItem.Window)
				{
					RunInUI(delegate
					        	{
					        		windows.RemoveAt(i);
					        	});
					break;
				}
			}
		}

		private void OnCloseMinimizeManagerWindowAdded(object sender, WindowChangedEventArgs e)
		{
			RunInUI(delegate
			        	{
			        		windows.Add(new WindowItemModel(e.Window));
			        	});
		}

		protected WindowDispatcherViewModel(Dispatcher dispatcher)
		{
			this.dispatcher = dispatcher;

			// Background and lowest priority so polling never keeps the process alive or competes
			// with the UI.
			cpuTimeRefresher = new Thread(RefresherProc)
			{
				IsBackground = true,
				Priority = ThreadPriority.Lowest,
				Name = "Window Dispatcher CPU time refresher"
			};
			cpuTimeRefresher.Start();
		}

		private readonly Dispatcher dispatcher;
		private readonly Thread cpuTimeRefresher;
		private bool stopRefresher;

		private ICloseMinimizeManager closeMinimizeManager;
		private readonly ObservableCollection<WindowItemModel> windows = new ObservableCollection<WindowItemModel>();
		private readonly object cpuRefresherSync = new object();
		private int cpuRefreshDelay = 1500;

		#region IDisposable Members

		public virtual void Dispose()
		{
			// Assumes CloseMinimizeManager was set; with no manager this throws before the thread
			// is stopped.
			closeMinimizeManager.WindowAdded -= OnCloseMinimizeManagerWindowAdded;
			closeMinimizeManager.WindowRemoved -= OnCloseMinimizeManagerWindowRemoved;
			for (int i = 0; i < windows.Count; i++)
			{
				windows[i].Dispose();
			}
			// Set before pulsing, so the woken thread sees the flag and returns instead of waiting
			// again.
			stopRefresher = true;
			lock (cpuRefresherSync)
			{
				Monitor.PulseAll(cpuRefresherSync);
			}
			// Waits up to 2 seconds for a normal exit, then aborts the thread.
			if (!cpuTimeRefresher.Join(2000))
			{
				cpuTimeRefresher.Abort();
			}
		}

		#endregion
	}
}
