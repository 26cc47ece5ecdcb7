/*
 * Saves the list and stacking order of open windows in settings and recreates them when the main
 * window is first shown. The constructor loads the settings and waits for the main window. Its
 * first Shown event starts a long-running task that drops hidden single-instance windows, rechecks
 * restricted windows, recreates the rest and waits for each to show. The task then rebuilds the
 * tracked list from the close manager's actual order, and only then subscribes to add,
 * move-to-top, reset and remove events. presenterList and settings.OpenWindows are kept parallel
 * under presenterListSync. Closing the application unsubscribes those events so the saved list is
 * kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Base;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
	[SettingsInstallerType(typeof(LayoutManagerSettingsInstaller))]
	public class LayoutManager : ILayoutManager, ISettingsAware<LayoutManagerSettings>, ISettingsApplier<LayoutManagerSettings>
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private readonly ICloseMinimizeManager closeManager;
		private readonly ISettingsManager settingsManager;
		private readonly IWindowSettingsManager windowSettingsManager;
		private readonly IWindowRestrictionManager windowRestrictionManager;

		private IManagedPresenter mainForm;

		/// <summary>
		/// Guards presenterList and settings.OpenWindows together. At every index, both lists
		/// describe the same window.
		/// </summary>
		private readonly object presenterListSync = new object();
		private readonly List<ISettingsAwareWindow> presenterList = new List<ISettingsAwareWindow>();

		private LayoutManagerSettings settings;
		private bool ignoreSingleWindowVisibilityChanges;
		/// <summary>
		/// This is true only while the synchronous call to RestoreLayoutAsync runs, and
		/// RestoringLayout exposes it.
		/// </summary>
		private bool restoringLayout;

		public const string LayoutManagerPersistId = "LayoutManager";

		public LayoutManager(ICloseMinimizeManager closeManager, ISettingsManager settingsManager, IWindowSettingsManager windowSettingsManager, IWindowRestrictionManager windowRestrictionManager)
		{
			this.closeManager = closeManager;
			this.settingsManager = settingsManager;
			this.windowSettingsManager = windowSettingsManager;
			this.windowRestrictionManager = windowRestrictionManager;

			// Settings are applied before any event is hooked, so settings is non-null in every
			// handler below.
			ApplySettings(settingsManager.GetSettings(GetType(), CategoryId, PersistId));
			closeManager.ApplicationClosed += OnCloseManagerApplicationClosed;

			// If the main window already exists it is hooked now. Otherwise the handler waits for
			// the first MainWindowChanged event.
			if (closeManager.MainWindow != null)
			{
				HandleMainForm(closeManager.MainWindow);
			}
			else
			{
				closeManager.MainWindowChanged += OnCloseManagerMainWindowChanged;
			}
		}

		private void OnCloseManagerApplicationClosed(object sender, EventArgs e)
		{
			// After shutdown starts, windows that close are no longer removed from OpenWindows and
			// their stored settings stay, so the layout at close time is what gets saved.
			closeManager.WindowAdded -= OnCloseManagerWindowAdded;
			closeManager.WindowMovedToTop -= OnCloseManagerWindowMovedToTop;
			closeManager.WindowOrderReset -= OnCloseManagerWindowOrderReset;
			closeManager.WindowRemoved -= OnCloseManagerWindowRemoved;
			ignoreSingleWindowVisibilityChanges = true;
		}

		private void HandleMainForm(IManagedPresenter form)
		{
			mainForm = form;
			mainForm.Shown += OnMainFormShown;
		}

		private void OnCloseManagerMainWindowChanged(object sender, WindowChangedEventArgs e)
		{
			// This unsubscribes itself, so only the first main window reported is hooked.
			closeManager.MainWindowChanged -= OnCloseManagerMainWindowChanged;
			HandleMainForm(e.Window);
		}

		private void OnCloseManagerWindowRemoved(object sender, WindowChangedEventArgs e)
		{
			var window = e.Window as ISettingsAwareWindow;
			if (window == null)
				return;

			RemoveWindow(window);
			// Closing a window also deletes its stored settings under its persist id.
			settingsManager.Storage.Remove(window.PersistId);
		}

		private void OnCloseManagerWindowOrderReset(object sender, WindowOrderResetEventArgs e)
		{
			// While the main form is being destroyed, the saved order is left untouched.
			if (mainForm.IsViewDestroyStarted)
				return;
			// Both lists are rebuilt from empty, with each window appended, so tracked index 0 is
			// the first settings-aware window in e.NewOrder. Monitor locks are reentrant, so the
			// nested lock in InsertWindow is fine.
			ClearWindows();
			foreach (IManagedPresenter presenter in e.NewOrder)
			{
				var window = presenter as ISettingsAwareWindow;
				if (window == null)
					continue;
				lock (presenterListSync)
				{
					InsertWindow(presenterList.Count, window);
				}
			}
		}

		private void OnCloseManagerWindowMovedToTop(object sender, WindowChangedEventArgs e)
		{
			var window = e.Window as ISettingsAwareWindow;
			if (window == null)
				return;

			// The window is removed and then inserted at index 0, which keeps both lists parallel.
			RemoveWindow(window);
			InsertWindow(0, window);
		}

		private void OnCloseManagerWindowAdded(object sender, WindowChangedEventArgs e)
		{
			var window = e.Window as ISettingsAwareWindow;
			if (window == null)
				return;

			lock (presenterListSync)
			{
				InsertWindow(presenterList.Count, window);
			}
		}

		private void ClearWindows()
		{
			var windowList = settings.OpenWindows;
			lock (presenterListSync)
			{
				presenterList.Clear();
				windowList.Clear();
			}
		}

		private void RemoveWindow(ISettingsAwareWindow window)
		{
			var windowList = settings.OpenWindows;
			lock (presenterListSync)
			{
				// The window must already be tracked. If it is not, IndexOf gives -1 and RemoveAt
				// throws ArgumentOutOfRangeException.
				var index = presenterList.IndexOf(window);
				presenterList.RemoveAt(index);
				windowList.RemoveAt(index);
			}
		}
		private void InsertWindow(int index, ISettingsAwareWindow window)
		{
			var windowList = settings.OpenWindows;
			lock (presenterListSync)
			{
				presenterList.Insert(index, window);
				// The entry records what CreateWindowWithSettings needs to recreate the window on
				// the next start: type, parameters and settings ids.
				var item = new WindowListItem
				{
					PresenterType = window.GetType(),
					Parameters = window.Parameters,
					SettingsPersistId = window.PersistId,
					SettingsCategoryId = window.CategoryId,
					Visible = true
				};
				windowList.Insert(index, item);
			}
		}

		public bool RestoringLayout
		{
			get { return restoringLayout; }
		}

		private void OnMainFormShown(object sender, EventArgs e)
		{
			mainForm.Shown -= OnMainFormShown;
			// The restore blocks on WaitAll and sleeps, so it runs on a separate long-running
			// task, not on the thread that raised Shown.
			Task.Factory.StartNew(HandleMainFormShown, System.Threading.Tasks.TaskCreationOptions.LongRunning);
		}

		protected virtual void HandleMainFormShown()
		{
			var list = settings.OpenWindows;
			var blockedList = settings.BlockedWindows;

			// This removes single-instance windows saved as hidden. i advances only when nothing
			// was removed; for example, with [hidden single A, B], A is removed at i=0 and B is
			// then checked at i=0.
			for (int i = 0; i < list.Count; )
			{
				WindowListItem winListItem = list[i];
				if (WindowHelper.IsSingle(winListItem.PresenterType) && !winListItem.Visible)
					list.RemoveAt(i);
				else
					i++;
			}

			// Previously blocked windows are appended to the end of the list, and then every entry
			// is checked again. Entries that are still unavailable go back to blockedList, so a
			// window that became available is restored last in order.
			foreach (WindowListItem item in blockedList)
				list.Add(item);
			blockedList.Clear();
			for (int i = 0; i < list.Count; )
			{
				WindowListItem winListItem = list[i];
				if (!windowRestrictionManager.IsAvailable(winListItem.PresenterType))
				{
					blockedList.Add(winListItem);
					list.RemoveAt(i);
				}
				else
					i++;
			}

			// RestoreLayoutAsync returns only after every window has shown, so this flag covers
			// the whole restore.
			restoringLayout = true;
			RestoreLayoutAsync(list);
			restoringLayout = false;

			// A snapshot of the close manager's real order goes through the reset handler, so the
			// tracked lists match the screen before live events are hooked.
			IManagedPresenter[] newOrder = new IManagedPresenter[closeManager.WindowList.Count];
			closeManager.WindowList.CopyTo(newOrder, 0);
			logger.Info("reset window order from main form shown for {0} windows", newOrder.Length);
			OnCloseManagerWindowOrderReset(this, new WindowOrderResetEventArgs(newOrder));
			
			// These are subscribed only now, so windows created during the restore are not added a
			// second time.
			closeManager.WindowAdded += OnCloseManagerWindowAdded;
			closeManager.WindowMovedToTop += OnCloseManagerWindowMovedToTop;
			closeManager.WindowOrderReset += OnCloseManagerWindowOrderReset;
			closeManager.WindowRemoved += OnCloseManagerWindowRemoved;

			RaiseLayoutRestored();
		}

		public event EventHandler LayoutRestored;

		private void RaiseLayoutRestored()
		{
			logger.Debug("Layout has been restored");
			EventUtil.Raise(LayoutRestored, this);
		}

		private void RestoreLayoutAsync(IList<WindowListItem> windowList)
		{
			int count = windowList.Count;
			if (count == 0)
				return;
			var presenters = new IManagedPresenter[count];
			var loadHandlers = new EventHandler[count];
			var loadEvents = new ManualResetEvent[count];

			// Entries are walked from last to first. The main form matches by type and reuses the
			// existing instance with an already-signalled event. Every other window is created on
			// the thread pool and signals its own event when it is first Shown.
			for (int i = count - 1; i >= 0; i--)
			{
				WindowListItem item = windowList[i];
				if (item.PresenterType.IsInstanceOfType(mainForm))
				{
					presenters[i] = mainForm;
					loadEvents[i] = new ManualResetEvent(true);
				}
				else
				{
					loadEvents[i] = new ManualResetEvent(false);
					// A C# for-loop variable is shared across iterations, so the closure needs
					// this copy; item is declared inside the loop and is fine as is.
					int index = i;
					ThreadPool.QueueUserWorkItem(a =>
					                             	{
					                             		var window = windowSettingsManager.CreateWindowWithSettings(item.PresenterType, item.Parameters, item.SettingsCategoryId, item.SettingsPersistId);
					                             		loadHandlers[index] = GenerateLoadedHandler(index, window, (ind, wnd) =>
																																															{
																																																// The handler detaches itself by index and then
																																																// signals that window's event.
																																																wnd.Shown -= loadHandlers[ind];
																																																loadEvents[ind].Set();
																																															});
					                             		// The Shown handler is attached before ActivateView,
					                             		// so the event cannot fire unobserved.
					                             		window.Shown += loadHandlers[index];
																																	window.ActivateView(false);
																																	presenters[index] = window;
					                             	});
				}
			}
			WaitHandle[] events = loadEvents;
			// This waits with no timeout until every window has shown. WaitHandle.WaitAll accepts
			// at most 64 handles.
			WaitHandle.WaitAll(events);
			Thread.Sleep(100);

			// presenters follows the saved order. Each one is brought forward without taking
			// focus, and the close manager is then given the same order.
			foreach (IManagedPresenter presenter in presenters)
			{
				presenter.BringToFrontWithoutFocus();
			}

			Thread.Sleep(100);
			closeManager.ReorderWindows(presenters);
		}

		public bool HasLayout
		{
			// This is false until a default layout is saved or stored settings carry FirstStart
			// false.
			get { return !settings.FirstStart; }
		}

		public void SetDefaultLayout(IEnumerable<WindowListItem> defaultLayoutSettings)
		{
			// A default layout may be set only once, while FirstStart is still true. After the
			// items are added, FirstStart is cleared.
			if (Settings.FirstStart == false)
				throw new InvalidOperationException("Default layout has already been saved before. Perhaps it's not the first start of the application");

			foreach (WindowListItem item in defaultLayoutSettings)
				Settings.OpenWindows.Add(item);

			Settings.FirstStart = false;
		}

		private static EventHandler GenerateLoadedHandler(int index, ISettingsAwareWindow window, Action<int, ISettingsAwareWindow> handler)
		{
			// The index and window are captured in a handler that RestoreLayoutAsync stores by
			// index, so the handler can later detach itself.
			return (sender, args) => handler(index, window);
		}

		public void ExportLayout(string filename)
		{
			settingsManager.Storage.Export(filename);
		}

		public string ValidateLayout(string filename)
		{
			return settingsManager.Storage.ValidateLayoutFile(filename);
		}

		public string PersistId
		{
			get { return LayoutManagerPersistId; }
		}

		public string CategoryId
		{
			get { return null; }
		}

		ISettings ISettingsApplier.Settings { get { return Settings; } }

		public void ApplySettings(LayoutManagerSettings set)
		{
			// The handler is removed from the previous settings object first, so a replaced object
			// no longer calls back.
			if (settings != null)
				settings.PropertyChanged -= OnSettingsPropertyChanged;
			settings = set;
			settings.PropertyChanged += OnSettingsPropertyChanged;
		}

		public LayoutManagerSettings Settings
		{
			get { return settings; }
		}

		public void ApplySettings(ISettings value)
		{
			ApplySettings((LayoutManagerSettings) value);
		}

		private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// LayoutManager acts as its own settings applier for both interfaces.
		/// </summary>
		ISettingsApplier ISettingsAware.SettingsApplier { get { return this; } }
		ISettingsApplier<LayoutManagerSettings> ISettingsAware<LayoutManagerSettings>.SettingsApplier { get { return this; } }
	}
}
