/*
 * Keeps a z-ordered list of every presenter the window manager creates, with index 0 the most
 * recently shown or activated window, and coordinates closing, minimizing, restoring and bringing
 * up those windows around the main form. A created presenter is appended to the list and given the
 * current click and mouse-moving settings. When first shown it gets a GridSticker for grid
 * snapping and moves to the top; later activations move it to the top again, and disposal removes
 * it. Minimize, restore and bring-up operations work on array snapshots of the list and do their
 * slow, waiting work on background tasks. Settings changes are pushed to the live presenters or
 * stickers, and disposing the main form stops the UI threads of the tracked and crash-registered
 * windows, ending the process if one will not stop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Program;
using Jalvivex.ClientTerminal.Framework.Program.Restart;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Themes;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.WpfMessageBoxForm;
using NLog;
using Point = System.Drawing.Point;
using Screen = System.Windows.Forms.Screen;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
  /// <summary>
  /// Manages close and minimize requests for Form.
  /// </summary>
  [SettingsInterfaceInstallerType(typeof(CloseMinimizeSettingsInstaller))]
  [SettingsInstallerType(typeof(CloseMinimizeSettingsInstaller))]
  public class CloseMinimizeManager : ICloseMinimizeManager, IMenuAware, ISettingsAware<CloseMinimizeManagerSettings>, ISettingsApplier<CloseMinimizeManagerSettings>
  {
    /// <summary>
    /// Milliseconds WaitAllFinished waits for a window's UI thread to stop, once for the normal
    /// request and once more for the high-priority retry.
    /// </summary>
    private const int StopWindowTimeoutMs = 1000;

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    #region Common

    private readonly UIThreadHelper uiHelper;
    /// <summary>
    /// Guards windowList in the methods that lock it; readonlyWindowList wraps the same list rather
    /// than copying it, so readers see every later change.
    /// </summary>
    private readonly object windowListSync = new object();
    private readonly ReadOnlyCollection<IManagedPresenter> readonlyWindowList;
    private readonly List<IManagedPresenter> windowList = new List<IManagedPresenter>();
    /// <summary>
    /// Windows registered through RegisterCrashPresenter; they are not in windowList but are still
    /// stopped on shutdown. Access locks on the list itself.
    /// </summary>
    private readonly List<IManagedPresenter> crashWindowList = new List<IManagedPresenter>();
    private readonly object stickerLock = new object();
    /// <summary>
    /// One GridSticker per shown presenter, guarded by stickerLock; types marked with
    /// DisableGridSnapAttribute never get an entry.
    /// </summary>
    private readonly Dictionary<IManagedPresenter, GridSticker> stickers = new Dictionary<IManagedPresenter, GridSticker>();
    /// <summary>
    /// Close tasks started by OnCloseWindowCalled that are still pending; a count above one after
    /// the 50 ms pause marks a burst of close requests.
    /// </summary>
    private readonly List<Task> closingRequests = new List<Task>();
    /// <summary>
    /// Cancelled when a burst is detected so the delayed single-close tasks do nothing, then
    /// replaced with a fresh source.
    /// </summary>
    private CancellationTokenSource oneWindowClosingTaskToken = new CancellationTokenSource();
    /// <summary>
    /// Snapshot of the list taken on each add and on each minimize; OnMainWindowRestored reads it
    /// to decide which windows to bring back. Null until the first window is added or a minimize
    /// runs.
    /// </summary>
    private IManagedPresenter[] windowPositions;

    public CloseMinimizeManager(
      IWindowManager windowManager,
      ISettingsManager settingsManager,
      UIThreadHelper uiHelper)
    {
      this.uiHelper = uiHelper;
      readonlyWindowList = new ReadOnlyCollection<IManagedPresenter>(windowList);
      // Settings are applied before subscribing to PresenterCreated, so
      // OnWindowManagerPresenterCreated always finds a settings object.
      ApplySettings(settingsManager.GetSettings(GetType(), CategoryId, PersistId));

      windowManager.PresenterCreated += OnWindowManagerPresenterCreated;
    }

    public ReadOnlyCollection<IManagedPresenter> WindowList
    {
      get { return readonlyWindowList; }
    }

    /// <summary>
    /// Filtering is deferred: the live list is read when the caller enumerates, not when this
    /// method returns.
    /// </summary>
    public IEnumerable<T> GetOpenWindows<T>() where T : IManagedPresenter
    {
      return readonlyWindowList.OfType<T>();
    }

    public int SnapGridHorizontalStepPixels
    {
      get { return settings.SnapGridWidth; }
    }

    public int SnapGridVerticalStepPixels
    {
      get { return settings.SnapGridHeight; }
    }

    public bool ParentServiceEnabled
    {
      get { return settings.OpenWindowsOnTheSameScreenAsParent; }
      set { settings.OpenWindowsOnTheSameScreenAsParent = value; }
    }

    public bool MinimizeAllWindows
    {
      get { return settings.MinimizeAllWindows; }
      set { settings.MinimizeAllWindows = value; }
    }

    public bool BringUpAllWindowsOnActivation
    {
      get { return settings.BringUpAllWindowsOnActivation; }
      set { settings.BringUpAllWindowsOnActivation = value; }
    }

    private void OnWindowManagerPresenterCreated(IWindowManager manager, IManagedPresenter presenter)
    {
      // Added at the end of the list; it only moves to the top when shown or activated.
      AddWindow(presenter);
      presenter.AlwaysSendLastSingleButtonClicks = settings.AlwaysSendLastSingleButtonClicks;
      presenter.ResendUnhandledDoubleClicksAsSingle = settings.ResendUnhandledDoubleClicksAsSingle;
      presenter.MoveViewWithMouse = settings.MoveWindowsWithMouse;
      presenter.ActivationModifiers = settings.WindowMouseMovingModifiers;
      presenter.WmActivated += OnPresenterActivated;
      presenter.VisibleChanged += OnPresenterVisibleChanged;
      presenter.PresenterDisposing += OnPresenterPresenterDisposing;
      presenter.Shown += OnPresenterShown;
    }

    private void OnPresenterShown(object sender, EventArgs e)
    {
      var presenter = (IManagedPresenter) sender;
      // One-shot: the handler removes itself so each presenter gets at most one sticker, which
      // matters because stickers.Add throws on a duplicate key.
      presenter.Shown -= OnPresenterShown;
      // inherit is false, so only the attribute declared on the presenter's own class disables
      // snapping, not one on a base class.
      if (presenter.GetType().GetCustomAttributes(typeof( DisableGridSnapAttribute ), false).Length > 0)
        return;
      lock (stickerLock)
      {
        var sticker = new GridSticker(presenter.Handle)
        {
          HorizontalStep = SnapGridHorizontalStepPixels,
          VerticalStep = SnapGridVerticalStepPixels,
          DoSnap = settings.SnapWindowsToGrid,
          FixedLengths = settings.SnapGridStrict,
          IgnoreKeys = settings.GridStickingIgnoreModifiers
        };
        // The sticker reports window close requests, which then go through the debouncing in
        // OnCloseWindowCalled.
        sticker.CloseWindowCalled += OnCloseWindowCalled;
        stickers.Add(presenter, sticker);
      }

      // Moved to the front only after its sticker is registered; types with
      // DisableGridSnapAttribute return earlier and are not moved here.
      MoveWindowToTop(presenter);
    }

    /// <summary>
    /// Debounces close requests from stickers. Each request starts a task that sleeps 150 ms and
    /// then, unless its token was cancelled, closes the window whose handle matches (the main form
    /// through CloseMainWindowWithQuestion) and clears the pending list. Meanwhile the caller
    /// sleeps 50 ms under closingTasksLock; if more than one request is pending by then, the token
    /// is cancelled. Example: one request leaves the count at 1 and the window closes after 150 ms;
    /// two quick requests make the count 2 and neither task closes anything.
    /// </summary>
    private void OnCloseWindowCalled(Message message)
    {
      // Captured now, so a task keeps the token that was current when it started even after the
      // field is replaced.
      var closingToken = oneWindowClosingTaskToken.Token;
      var closingTask = Task.Factory.StartNew(() =>
                                              {
                                                Thread.Sleep(150);
                                                if (closingToken.IsCancellationRequested) return;
                                                // Finds the presenter by the window handle in the
                                                // message; stickers.Keys holds only windows that
                                                // have a sticker.
                                                var closingWindow = stickers.Keys.FirstOrDefault(sticker => sticker.Handle == message.HWnd);
                                                if (closingWindow != null)
                                                {
                                                  if (message.HWnd == mainWindow.Handle)
                                                    CloseMainWindowWithQuestion(mainWindow);
                                                  else
                                                    CloseWindow(closingWindow);
                                                }

                                                closingRequests.Clear();
                                              });
      closingRequests.Add(closingTask);
      lock (closingTasksLock)
      {
        Thread.Sleep(50);
        if (closingRequests.Count > 1)
        {
          oneWindowClosingTaskToken.Cancel();
          var closingWindow = stickers.Keys.FirstOrDefault(sticker => sticker.Handle == message.HWnd);
          // In a burst on the main form the close question is asked directly instead of through
          // the cancelled tasks.
          if (closingWindow != null && message.HWnd == mainWindow.Handle)
            CloseMainWindowWithQuestion(mainWindow);
          else
          {
            // The burst's tasks keep the cancelled token they started with; a fresh token and an
            // empty list let the next single request close its window again.
            oneWindowClosingTaskToken = new CancellationTokenSource();
            closingRequests.Clear();
          }
        }
      }
    }

    /// <summary>
    /// Posts StopUIThread to the window's own thread and returns without waiting, then drops the
    /// window from the list and sticker map at once.
    /// </summary>
    private void CloseWindow(IManagedPresenter closingWindowPresenter)
    {
      closingWindowPresenter.BeginInvoke(uiHelper.StopUIThread);
      RemoveWindow(closingWindowPresenter);
    }

    /// <summary>
    /// Runs the main form's closing handler on its UI thread and blocks on
    /// closingMainFormManualResetEvent until it has run, so Cancel can be read afterwards. A
    /// cancelled close resets the token, pending list and event so later requests work again;
    /// otherwise it continues into the same shutdown path as main form disposal.
    /// </summary>
    private void CloseMainWindowWithQuestion(MainFormPresenter mainFormPresenter)
    {
      closingRequests.Clear();
      FormClosingEventArgs formClosingEventArgs = new FormClosingEventArgs( CloseReason.UserClosing, false);
      mainWindow.InvokeIfRequired(() =>
                                 {
                                   mainWindow.OnCloseMainForm(this, formClosingEventArgs);
                                   closingMainFormManualResetEvent.Set();
                                 });
      closingMainFormManualResetEvent.WaitOne();
      if (formClosingEventArgs.Cancel)
      {
        oneWindowClosingTaskToken=new CancellationTokenSource();
        closingRequests.Clear();
        closingMainFormManualResetEvent.Reset();
      }
      else
        OnMainWindowPresenterDisposing(stickers[mainFormPresenter]);
    }

    /// <summary>
    /// Every activation moves the window to the front of the list, which keeps index 0 as the most
    /// recently active window.
    /// </summary>
    private void OnPresenterActivated(IWindowOperations sender, bool isSmallMessage)
    {
      var presenter = (IManagedPresenter) sender;
      MoveWindowToTop(presenter);
    }

    /// <summary>
    /// Only types that WindowHelper.IsSingle accepts are tracked; hidden ones stay in hiddenSingles
    /// and are skipped by the minimize and restore operations.
    /// </summary>
    private void OnPresenterVisibleChanged(object sender, EventArgs e)
    {
      var presenter = (IManagedPresenter) sender;
      if (WindowHelper.IsSingle(presenter.GetType()))
      {
        if (presenter.Visible)
          hiddenSingles.Remove(presenter);
        else
          hiddenSingles.Add(presenter);
      }
    }

    /// <summary>
    /// How ActivatePresenterSynchronously drives a window and how many WmActivated events it waits
    /// for: one for every value except RestoreAndWaitTwice, which waits for two.
    /// </summary>
    enum PresenterActivationAction
    {
      Activate,
      ActivateNoFocus,
      Restore,
      RestoreAndWaitTwice
    }

    /// <summary>
    /// Tries bringing window to foreground, whether is minimized or not
    /// </summary>
    /// <param name="presenter"></param>
    /// <param name="action"></param>
    /// <returns>False if the restoring was unsuccessful because the window has disposed</returns>
    private bool ActivatePresenterSynchronously(IManagedPresenter presenter, PresenterActivationAction action )
    {
      // A temporary WmActivated handler counts eventCount down and, at zero, unsubscribes itself
      // and signals the event. Restore actions act only on minimized windows; when the window is
      // not minimized or Restore throws ObjectDisposedException, the method returns true at once
      // without waiting. Otherwise it returns whether the expected activations arrived within 80
      // ms, so false means they did not arrive in time.
      var activatedEvent = new ManualResetEvent(false);
      int eventCount = action == PresenterActivationAction.RestoreAndWaitTwice ? 2 : 1;
      Action<IWindowOperations, bool> handler = null;
      handler = (sender, isSmallMessage) =>
               {
                 if (0 == --eventCount)
                 {
                   presenter.WmActivated -= handler;
                   activatedEvent.Set();
                 }
               };
      // Subscribed before the action runs so an activation raised during ActivateView or Restore
      // is still counted.
      presenter.WmActivated += handler;
      bool result = true;
      switch (action)
      {
        case PresenterActivationAction.Activate:
          presenter.ActivateView();
          break;
        case PresenterActivationAction.ActivateNoFocus:
          presenter.ActivateView(false);
          break;
        case PresenterActivationAction.Restore:
        case PresenterActivationAction.RestoreAndWaitTwice:
          if (presenter.WindowState != FormWindowState.Minimized)
          {
            result = false;
          }
          else
          {
            try
            {
              presenter.Restore();
            }
            catch (ObjectDisposedException ex)
            {
              result = false;
              logger.Info("Window was already closed, when its reatore was requested", ex);
            }
          }
          break;
      }
      if (!result)
        return true;
      return activatedEvent.WaitOne(80);
    }

    private void SetWindowOrder(IManagedPresenter[] order, PresenterActivationAction action)
    {
      // Walks the array from the end, so order[0] is handled last and ends frontmost; for [A, B,
      // C] the calls go C, B, A. After the first false result under RestoreAndWaitTwice, the
      // remaining windows wait for one activation only.
      for (int i = order.Length - 1; i >= 0; --i)
      {
        if (!ActivatePresenterSynchronously(order[i], action))
          if (action == PresenterActivationAction.RestoreAndWaitTwice)
            action = PresenterActivationAction.Restore;
      }
    }

    public void ReorderWindows(IManagedPresenter[] newOrder)
    {
      // Activates without taking focus, from the last entry to the first, so newOrder[0] ends in
      // front.
      SetWindowOrder(newOrder, PresenterActivationAction.ActivateNoFocus);
    }

    /// <summary>
    /// Arguments that are not presenters are ignored.
    /// </summary>
    private void OnPresenterPresenterDisposing(object obj)
    {
      var presenter = obj as IManagedPresenter;
      if (presenter == null)
      {
        return;
      }

      RemoveWindow(presenter);
    }

    #endregion

    #region Main Window

    public event EventHandler<WindowChangedEventArgs> MainWindowChanged;

    protected virtual void OnMainWindowChanged(WindowChangedEventArgs e)
    {
      var handler = MainWindowChanged;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    private MainFormPresenter mainWindow;
    /// <summary>
    /// Signalled by the main form's UI thread once its closing handler has run;
    /// CloseMainWindowWithQuestion waits on it and resets it after a cancelled close.
    /// </summary>
    private ManualResetEvent closingMainFormManualResetEvent=new ManualResetEvent(false);

    /// <summary>
    /// Castle's DoNotWire keeps the container from injecting this property. Setting it moves the
    /// disposal, minimize, restore and activation handlers from the old form to the new one and
    /// raises MainWindowChanged on every set, including null.
    /// </summary>
    [Castle.Core.DoNotWire]
    public MainFormPresenter MainWindow
    {
      get { return mainWindow; }
      set
      {
        if (mainWindow != null)
        {
          mainWindow.PresenterDisposing -= OnMainWindowPresenterDisposing;
          mainWindow.Minimized -= OnMainWindowMinimized;
          mainWindow.Restored -= OnMainWindowRestored;
          mainWindow.Activated -= OnMainWindowActivated;
        }
        mainWindow = value;

        if (mainWindow != null)
        {
          mainWindow.PresenterDisposing += OnMainWindowPresenterDisposing;
          mainWindow.Minimized += OnMainWindowMinimized;
          mainWindow.Restored += OnMainWindowRestored;
          mainWindow.Activated += OnMainWindowActivated;
        }

        OnMainWindowChanged(new WindowChangedEventArgs(value));
      }
    }

    /// <summary>
    /// Asks a yes/no question on the current thread's presenter; on Yes it queues a new start of
    /// the executable for ProgramManager.AfterShutdown and closes the main form with DontAskOnExit
    /// set. On No nothing changes.
    /// </summary>
    public void OfferRestart(string title, string description)
    {
      var dialogResult = WpfMessageBox.Show(ThreadPresenterService.GetCurrentThreadPresenter(), description, title,
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                            MessageBoxDefaultButton.Button1, null);
      if (dialogResult == DialogResult.Yes)
      {
        // The restarted process gets --noupdate and the encrypted password only: the start's own
        // arguments (--layout=, --nolayout) would replace the setting just changed, and on .NET the
        // current process's StartInfo can't be read (it throws).
        var currentParameters = string.Empty;
        var noupdateParam = "--noupdate";

        // Starting from the empty string, both checks append, giving " --noupdate --" followed by
        // the parameter name and the encrypted password.
        if (!currentParameters.Contains(noupdateParam))
        {
          currentParameters = currentParameters + " " + noupdateParam;
        }

        if (!currentParameters.Contains(PasswordCommandLineParameter.Name))
        {
          currentParameters = currentParameters
                              + " --" + PasswordCommandLineParameter.Name
                              + PasswordCommandLineParameter.EncryptedPassword;
        }

        ProgramManager.AfterShutdown += (s, a) =>
                                        System.Diagnostics.Process.Start(
                                                                         System.Environment.ProcessPath,
                                                                         currentParameters);

        ExitApplication(true);
      }
    }

    /// <summary>
    /// Throws InvalidOperationException when no main form is set; a form that was already disposed
    /// is only logged.
    /// </summary>
    public void ExitApplication(bool dontAskOnExit = false)
    {
      if (mainWindow == null)
        throw new InvalidOperationException("Application doesn't have main form, you can't exit it.");

      try
      {
        mainWindow.DontAskOnExit = dontAskOnExit;
        mainWindow.Close();
      }
      catch (ObjectDisposedException ex)
      {
        logger.Info("Main form was already closed, when the application exit was requested", ex);
      }
    }

    /// <summary>
    /// Collects visible, non-minimized windows other than the main form in list order and, on a
    /// background task, brings them forward without focus from last to first, then the main form.
    /// For a list [M, A, B] with all eligible, B then A then M come forward, leaving M in front and
    /// A just behind it.
    /// </summary>
    public void BringUpAll()
    {
      // ToArray is a snapshot taken without windowListSync; later list changes do not affect this
      // pass.
      var windows = windowList.ToArray();
      var windowOrder = new List<IManagedPresenter>(windows.Length);
      foreach (var presenter in windows)
      {
        if (presenter != mainWindow && presenter.Visible &&
            presenter.WindowState != FormWindowState.Minimized)
          windowOrder.Add(presenter);
      }
      Task.Factory.StartNew(() =>
                            {
                              for (int i = windowOrder.Count - 1; i >= 0; --i)
                              {
                                windowOrder[i].BringToFrontWithoutFocus();
                              }
                              mainWindow.BringToFrontWithoutFocus();
                            });
    }

    /// <summary>
    /// Minimizes every non-minimized window except the main form and hidden single windows, after
    /// saving the list order in windowPositions. Windows closed meanwhile are logged and skipped.
    /// </summary>
    public void MinimizeAll()
    {
      var windows = windowList.ToArray();
      windowPositions = windows;
      foreach (var presenter in windows)
        if (presenter != mainWindow && hiddenSingles.Contains(presenter) == false &&
            presenter.WindowState != FormWindowState.Minimized)
          try
          {
            presenter.Minimize();
          }
          catch (ObjectDisposedException ex)
          {
            logger.Info("Window was closed when we tried to minimize it", ex);
          }
    }

    /// <summary>
    /// Restores minimized windows other than the main form and hidden singles on a background task,
    /// from last to first so earlier list entries end in front, then activates the main form. The
    /// list is copied only after the restores, whose activations have already moved those windows
    /// to the front, and is reinstalled with the main form at index 0, raising WindowOrderReset and
    /// WindowMovedToTop.
    /// </summary>
    public void RestoreAll()
    {
      var windows = windowList.ToArray();
      var windowOrder = new List<IManagedPresenter>(windows.Length);
      foreach (var presenter in windows)
      {
        if (presenter != mainWindow && !hiddenSingles.Contains(presenter) && presenter.WindowState == FormWindowState.Minimized)
            windowOrder.Add(presenter);
      }
      Task.Factory.StartNew(() =>
                            {
                              SetWindowOrder(windowOrder.ToArray(), PresenterActivationAction.RestoreAndWaitTwice);
                              var windowsCopy = windowList.ToArray();
                              ActivatePresenterSynchronously(mainWindow, PresenterActivationAction.Activate);
                              logger.Info("reset window order from RestoreAll for {0} windows", windowsCopy.Length);
                              SetWindowOrderWithMainFormInFront(windowsCopy);
                            });
    }

    /// <summary>
    /// Windows added here are stopped along with the list when the main form is disposed; both
    /// methods lock on crashWindowList itself.
    /// </summary>
    public void RegisterCrashPresenter(IManagedPresenter presenter)
    {
      lock (crashWindowList)
        crashWindowList.Add(presenter);
    }

    public void UnRegisterCrashPresenter(IManagedPresenter presenter)
    {
      lock (crashWindowList)
        crashWindowList.Remove(presenter);
    }

    /// <summary>
    /// Runs on each main form activation while BringUpAllWindowsOnActivation is set.
    /// </summary>
    private void OnMainWindowActivated(object sender, EventArgs e)
    {
      if (BringUpAllWindowsOnActivation)
      {
        BringUpAll();
      }
    }

    /// <summary>
    /// Raises ApplicationClosed first, then posts StopUIThread to each tracked and crash-registered
    /// window except obj and nulls, and blocks until each has stopped or WaitAllFinished has ended
    /// the process.
    /// </summary>
    private void OnMainWindowPresenterDisposing(object obj)
    {
      OnApplicationClosed();
      var windows = windowList.ToArray();
      IManagedPresenter[] crashWindows;
      lock (crashWindowList)
        crashWindows = crashWindowList.ToArray();

      var results = new List<Tuple<IAsyncResult, IManagedPresenter>>();
      foreach (var presenter in windows.Concat(crashWindows))
        if (presenter != obj && presenter != null)
        {
          var result = presenter.BeginInvoke(uiHelper.StopUIThread);
          results.Add(Tuple.Create(result, presenter));
        }
      WaitAllFinished(results);
    }

    /// <summary>
    /// Waits for each stop request in turn: up to StopWindowTimeoutMs for the normal one, then the
    /// same again for a high-priority retry. Example: a window whose thread stops after 1.5 s
    /// misses the first 1000 ms wait and is caught by the second; one still running after 2 s makes
    /// the process log a fatal error and exit with code 0. Waits add up, so three slow windows can
    /// take up to 6 s.
    /// </summary>
    private void WaitAllFinished(IList<Tuple<IAsyncResult, IManagedPresenter>> results)
    {
      foreach (var result in results)
        if (!result.Item1.AsyncWaitHandle.WaitOne(StopWindowTimeoutMs) && !result
                                                                            .Item2
                                                                            .BeginInvokeHighPriority(uiHelper.StopUIThread)
                                                                            .AsyncWaitHandle.WaitOne(StopWindowTimeoutMs))
        {
          logger.Fatal("Could not close window, terminating application");

          Environment.Exit(0);
        }
    }

    /// <summary>
    /// Serialises the 50 ms burst check in OnCloseWindowCalled.
    /// </summary>
    private readonly object closingTasksLock= new object();

    #endregion

    #region Application

    #region Closed

    /// <summary>
    /// Raised from OnMainWindowPresenterDisposing before any window thread is stopped.
    /// </summary>
    public event EventHandler ApplicationClosed;

    protected virtual void OnApplicationClosed()
    {
      var handler = ApplicationClosed;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    #endregion

    #region Restored

    /// <summary>
    /// Only while MinimizeAllWindows is set: brings back the windows OnMainWindowMinimized
    /// minimized (recorded in nonMinimizedWindows), in windowPositions order, skipping the sender
    /// and hidden singles. The set is cleared at once, then restoring and reordering run on a
    /// background task as in RestoreAll.
    /// </summary>
    private void OnMainWindowRestored(object sender, EventArgs e)
    {
      if (MinimizeAllWindows)
      {
        // Windows the user had minimized before the main form are not in nonMinimizedWindows, so
        // they stay minimized.
        var windows = windowPositions;
        var windowOrder = new List<IManagedPresenter>(windows.Length);
        foreach (var presenter in windows)
        {
          if (presenter != sender && hiddenSingles.Contains(presenter) == false && nonMinimizedWindows.Contains(presenter))
            windowOrder.Add(presenter);
        }
        nonMinimizedWindows.Clear();
        Task.Factory.StartNew(() =>
                              {
                                SetWindowOrder(windowOrder.ToArray(), PresenterActivationAction.RestoreAndWaitTwice);
                                var windowsCopy = windowList.ToArray();
                                ActivatePresenterSynchronously(mainWindow, PresenterActivationAction.Activate);
                                logger.Info("reset window order from OnMainWindowRestored for {0} windows", windowsCopy.Length);
                                SetWindowOrderWithMainFormInFront(windowsCopy);
                              });
      }
    }

    #endregion

    #region Minimized

    /// <summary>
    /// Only while MinimizeAllWindows is set: records and minimizes each other window that is not a
    /// hidden single and not already minimized. The recorded set is what OnMainWindowRestored
    /// brings back; a window that throws ObjectDisposedException is removed again so it is not
    /// restored.
    /// </summary>
    private void OnMainWindowMinimized(object sender, EventArgs e)
    {
      if (MinimizeAllWindows)
      {
        var windows = windowList.ToArray();
        windowPositions = windows;
        nonMinimizedWindows.Clear();
        foreach (var presenter in windows)
        {
          if(presenter != sender && hiddenSingles.Contains(presenter) == false && presenter.WindowState != FormWindowState.Minimized)
          {
            nonMinimizedWindows.Add(presenter);
            try
            {
              presenter.Minimize();
            }
            catch (ObjectDisposedException ex)
            {
              nonMinimizedWindows.Remove(presenter);
              logger.Info("Window was closed when we tried to restore it", ex);
            }
          }
        }
      }  
    }

    /// <summary>
    /// Single-type windows currently hidden, kept up to date by OnPresenterVisibleChanged.
    /// </summary>
    private HashSet<IManagedPresenter> hiddenSingles = new HashSet<IManagedPresenter>();
    /// <summary>
    /// Windows minimized by OnMainWindowMinimized, as opposed to ones that were already minimized.
    /// </summary>
    private HashSet<IManagedPresenter> nonMinimizedWindows = new HashSet<IManagedPresenter>();  
    #endregion

    #endregion

    #region Settings

    #region Persist Id

    /// <summary>
    /// PersistId and CategoryId (null) are the keys the constructor passes to the settings manager.
    /// </summary>
    public string PersistId
    {
      get { return CloseMinimizeManagerPersistId; }
    }

    public const string CloseMinimizeManagerPersistId = "CloseMinimizeManager";
    /// <summary>
    /// Theme at the last ApplySettings; a CurrentTheme change offers a restart only when it differs
    /// from this.
    /// </summary>
    private JalvivexTheme currentTheme;
    private CloseMinimizeManagerSettings settings;

    public string CategoryId
    {
      get { return null; }
    }

    #endregion

    ISettings ISettingsApplier.Settings
    {
      get { return Settings; }
    }

    /// <summary>
    /// Moves the PropertyChanged subscription from the old settings object to the new one so only
    /// one object feeds OnSettingsPropertyChanged. It does not push the new values to existing
    /// presenters or stickers.
    /// </summary>
    public virtual void ApplySettings(CloseMinimizeManagerSettings set)
    {
      if( settings != null )
        settings.PropertyChanged -= OnSettingsPropertyChanged;
      settings = set;
      currentTheme = settings.CurrentTheme;
      settings.PropertyChanged += OnSettingsPropertyChanged;
    }

    public CloseMinimizeManagerSettings Settings
    {
      get { return settings; }
    }

    /// <summary>
    /// Throws InvalidCastException for any other ISettings type.
    /// </summary>
    public void ApplySettings(ISettings value)
    {
      ApplySettings((CloseMinimizeManagerSettings) value);
    }

    /// <summary>
    /// Pushes a single changed property to all existing stickers (under stickerLock) or presenters
    /// (under windowListSync); windows created later read the values at creation or first show.
    /// Other property names are ignored.
    /// </summary>
    protected virtual void OnSettingsPropertyChanged(
      object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "SnapWindowsToGrid":
          lock (stickerLock)
          {
            foreach (var sticker in stickers.Values)
              sticker.DoSnap = settings.SnapWindowsToGrid;
          }
          break;
        case "SnapGridHeight":
          lock (stickerLock)
          {
            foreach (var sticker in stickers.Values)
              sticker.VerticalStep = settings.SnapGridHeight;
          }
          break;
        case "SnapGridWidth":
          lock (stickerLock)
          {
            foreach (var sticker in stickers.Values)
              sticker.HorizontalStep = settings.SnapGridWidth;
          }
          break;
        case "SnapGridStrict":
          lock (stickerLock)
          {
            foreach (var sticker in stickers.Values)
              sticker.FixedLengths = settings.SnapGridStrict;
          }
          break;
        case "GridStickingIgnoreModifiers":
          lock (stickerLock)
          {
            foreach (var sticker in stickers.Values)
              sticker.IgnoreKeys = settings.GridStickingIgnoreModifiers;
          }
          break;
        case "AlwaysSendLastSingleButtonClicks":
          lock (windowListSync)
          {
            foreach (var presenter in windowList)
              presenter.AlwaysSendLastSingleButtonClicks = settings.AlwaysSendLastSingleButtonClicks;
          }
          break;
        case "ResendUnhandledDoubleClicksAsSingle":
          lock (windowListSync)
          {
            foreach (var presenter in windowList)
              presenter.ResendUnhandledDoubleClicksAsSingle =
                settings.ResendUnhandledDoubleClicksAsSingle;
          }
          break;
        case "MoveWindowsWithMouse":
          lock (windowListSync)
          {
            foreach (var presenter in windowList)
              presenter.MoveViewWithMouse = settings.MoveWindowsWithMouse;
          }
          break;
        case "WindowMouseMovingModifiers":
          lock (windowListSync)
          {
            foreach (var presenter in windowList)
              presenter.ActivationModifiers = settings.WindowMouseMovingModifiers;
          }
          break;
        case "CurrentTheme":
          // Compared with the theme recorded at ApplySettings, so setting the same theme again
          // offers no restart.
          if (settings.CurrentTheme != currentTheme)
            OfferRestart(Strings.T("Theme"),
                         Strings.T(
                                   "Theme changed to {0}.\r\nYou need to restart the program for the changes to take effect.\r\n\r\nDo you want to restart now?",
                                   DisplayNameHelper.GetEnumValueDisplayName(settings.CurrentTheme)));
          break;
      }
    }

    #endregion

    #region Window List Management

    #region Reorder windows

    /// <summary>
    /// Replaces the list with newOrder and then puts the main form at index 0 within one lock;
    /// ChangeWindowOrder takes the same lock again, which Monitor allows on the same thread.
    /// </summary>
    private void SetWindowOrderWithMainFormInFront(IManagedPresenter[] newOrder)
    {
      lock (windowListSync)
      {
        ChangeWindowOrder(newOrder);
        MoveWindowToTop(mainWindow);
      }
    }

    /// <summary>
    /// Raises WindowOrderReset inside the lock with the array passed in.
    /// </summary>
    private void ChangeWindowOrder(IManagedPresenter[] newOrder)
    {
      lock (windowListSync)
      {
        windowList.Clear();
        windowList.AddRange(newOrder);
        OnWindowOrderReset(new WindowOrderResetEventArgs(newOrder));
      }
    }

    #endregion

    #region Window fronted

    /// <summary>
    /// Remove then Insert keeps each window in the list once and also adds one not yet present.
    /// Example: [A, B, C] with C moved gives [C, A, B].
    /// </summary>
    private void MoveWindowToTop(IManagedPresenter window)
    {
      lock (windowListSync)
      {
        windowList.Remove(window);
        windowList.Insert(0, window);
        OnWindowMovedToTop(new WindowChangedEventArgs(window));
      }
    }

    #endregion

    #region Window removed

    /// <summary>
    /// Throws ArgumentNullException for null. Unsubscribes the four presenter handlers and the
    /// sticker's close handler, then drops both entries. Removing an absent window changes nothing
    /// in the collections but still raises WindowRemoved.
    /// </summary>
    private void RemoveWindow(IManagedPresenter window)
    {
      if (window == null) throw new ArgumentNullException("window");

      window.WmActivated -= OnPresenterActivated;
      window.VisibleChanged -= OnPresenterVisibleChanged;
      window.PresenterDisposing -= OnPresenterPresenterDisposing;
      window.Shown -= OnPresenterShown;
      lock (stickerLock)
      {
        GridSticker sticker;
        stickers.TryGetValue(window, out sticker);
        if (sticker!=null)
        {
          sticker.CloseWindowCalled -= OnCloseWindowCalled;
        }
        stickers.Remove(window);
      }
      lock (windowListSync)
      {
        windowList.Remove(window);
        OnWindowRemoved(new WindowChangedEventArgs(window));
      }
    }

    #endregion

    #region Window added

    /// <summary>
    /// Refreshes windowPositions on every add, so it is set once any window exists.
    /// </summary>
    private void AddWindow(IManagedPresenter window)
    {
      lock (windowListSync)
      {
        windowList.Add(window);
        windowPositions = windowList.ToArray();
        OnWindowAdded(new WindowChangedEventArgs(window));
      }
    }

    #endregion

    #region Window order reset

    public event EventHandler<WindowOrderResetEventArgs> WindowOrderReset;

    protected virtual void OnWindowOrderReset(WindowOrderResetEventArgs e)
    {
      var handler =  WindowOrderReset;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    #endregion

    #region Window Moved To Top

    public event EventHandler<WindowChangedEventArgs> WindowMovedToTop;

    protected virtual void OnWindowMovedToTop(WindowChangedEventArgs e)
    {
      var handler = WindowMovedToTop;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    #endregion

    #region Window removed

    public event EventHandler<WindowChangedEventArgs> WindowRemoved;

    /// <summary>
    /// Calls each subscriber separately and logs its exception, so one failing handler does not
    /// stop the rest; DynamicInvoke wraps those exceptions in TargetInvocationException.
    /// </summary>
    protected virtual void OnWindowRemoved(WindowChangedEventArgs e)
    {
      var handler = WindowRemoved;
      if (handler != null)
      {
        var handlers = handler.GetInvocationList();
        for (var index = 0; index < handlers.Length; index++)
        {
          var eventHandler = handlers[index];
          try
          {
            eventHandler.DynamicInvoke(this, e);
          }
          catch (Exception ex)
          {
            logger.Error(ex, "Exception in one of the WindowRemoved handlers (invocation #{0}/{1})",index+1,handlers.Length);
          }
        }
      }
    }

    #endregion

    #region Window added

    public event EventHandler<WindowChangedEventArgs> WindowAdded;

    protected virtual void OnWindowAdded(WindowChangedEventArgs e)
    {
      var handler = WindowAdded;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    #endregion

    #endregion

    #region Second interface implementations

    /// <summary>
    /// Both explicit SettingsApplier properties return this instance.
    /// </summary>
    ISettingsApplier ISettingsAware.SettingsApplier
    {
      get { return this; }
    }

    ISettingsApplier<CloseMinimizeManagerSettings> ISettingsAware<CloseMinimizeManagerSettings>.SettingsApplier
    {
      get { return this; }
    }

    #endregion
  }
}
