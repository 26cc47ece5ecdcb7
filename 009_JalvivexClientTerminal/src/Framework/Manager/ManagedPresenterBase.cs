using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Forms;
using NLog;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;
using Jalvivex.ClientTerminal.Service;

namespace Jalvivex.ClientTerminal.Framework.Manager {
	/// <summary>
	/// Base class for IManagedPresenter implementations
	/// </summary>
	[DebuggerDisplay("{WindowType}: {Caption}")]
	public abstract class ManagedPresenterBase : IManagedPresenter, IViewMovableWithMouse, IEventGenerator {
		/// <summary>
		/// Value of this parameter should be boolean, and specify if window should steal focus on the *next* activate (only)
		/// This parameter is removed from window's parameters when the presenter is created
		/// </summary>
		public const string FocusOnActivateOnceParameterKey = "FocusOnActivateOnce";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IWindowView _view;

		private readonly IViewMovableWithMouse _mousableView;

		private readonly HotkeyDefaultWindowContext _defaultHotkeyContext;

		private readonly ICollection<IDisposablePresenter> _childPresenters = new Collection<IDisposablePresenter>();

		private Dictionary<string, object> _parameters;

		// Thread object shouldn't be exposed. However there's no way to close both dispatcher threads from the inside because we can't wait on dispatching thread's task from that same thread
		private readonly SynchronizedDispatcherThreadEx _uiThread;
		private readonly SynchronizedDispatcherThreadEx _bgThread;

		public SynchronizedDispatcherThreadEx UIThread { get { return _uiThread; } }
		public SynchronizedDispatcherThreadEx BgThread { get { return _bgThread; } }

		// Default agnostic that returns false
		public virtual bool ApplyParameters(Dictionary<string, object> newParameters) { return false; }

		// Protected method since some of derived classes might need to re-define framework parameters (applying, then changing)
		protected void ChangeParameters(Dictionary<string, object> newParameters) { _parameters = newParameters; }

		// This one is the public exposure of parameters given in the constructor. This object is fixed and shouldn't be changed in any outside method
		// Use applyParameters to change anything
		public virtual Dictionary<string, object> Parameters { get { return _parameters; } }

		/// <summary>
		/// Checks if the parameters dictionary has a particular key
		/// (safe method is used to check for presence of the key)
		/// </summary>
		/// <param name="parameterName">Name of the parameter to check</param>
		/// <returns>True if parameter is present, False otherwise (also when there are no parameters)</returns>
		protected bool HasParameter(string parameterName) {
			return _parameters != null && _parameters.ContainsKey(parameterName);
		}

		/// <summary>
		/// Extract a particular property from the parameters dictionary
		/// (exception is thrown if key is not present, or type cast fails)
		/// </summary>
		/// <typeparam name="T">Desired type of the extracted parameter</typeparam>
		/// <param name="parameterName">Name of the parameter to extract</param>
		/// <returns>Value of the parameter</returns>
		protected T GetParameter<T>(string parameterName) {
			return (T)_parameters[parameterName];
		}

		/// <summary>
		/// Extract a particular property from the parameters dictionary
		/// (safe method is used, so no exception is thrown)
		/// </summary>
		/// <typeparam name="T">Desired type of the extracted parameter</typeparam>
		/// <param name="parameterName">Name of the parameter to extract</param>
		/// <param name="fallbackValue">Value to use if parameter is not present or type cast fails</param>
		/// <returns>Value of the parameter or fallback value</returns>
		protected T GetParameter<T>(string parameterName, T fallbackValue) {
			return GetParameter(parameterName, fallbackValue, _parameters);
		}

		// This overload is needed because this base presenter is not instantiated prior to child presenter (that'll use some of its features). In these cases parameters unboxing is done from a static method
		protected static T GetParameter<T>(string parameterName, T fallbackValue, Dictionary<string, object> parameters) {
			object value;
			return parameters != null && parameters.TryGetValue(parameterName, out value) && value is T ? (T)value : fallbackValue;
		}

		public abstract bool IsSame(Dictionary<string, object> parameters);
		public abstract object[] Additional { get; }

		public abstract string Caption { get;  }
		public abstract string WindowType { get;  }

		public abstract event EventHandler CaptionChanged;

		// Sets up all the events and fields used by the base presenter class
		protected ManagedPresenterBase(IWindowView view, Dictionary<string, object> parameters, IHotkeyManager hotkeyManager) {
			if (view == null) throw new ArgumentNullException("view");
			if (hotkeyManager == null) throw new ArgumentNullException("hotkeyManager");

			// We assume that we're creating presenter in the UI thread, so the threads registered for the current thread are used
			_uiThread = ThreadPresenterService.GetCurrentUIThread();
			_bgThread = ThreadPresenterService.GetCurrentBackgroundThread();

			// The one-shot focus flag is taken from parameters here, so Parameters never exposes
			// it and a reapplied parameter set cannot trigger it again.
			if (parameters != null && parameters.ContainsKey(FocusOnActivateOnceParameterKey)) {
				_focusOnce = true;

				// Capacity is one less because the key is known to be present; the caller's
				// dictionary is left untouched and a filtered copy is kept instead.
				var newParameters = new Dictionary<string, object>(parameters.Count - 1);
				foreach (var pair in parameters) {
					// Skip the one-shot key, so the behaviour is applied only once
					if (pair.Key == FocusOnActivateOnceParameterKey) continue;
					newParameters.Add(pair.Key, pair.Value);
				}
				_parameters = newParameters;
			} else {
				_parameters = parameters;
			}

			_view = view;
			_mousableView = view as IViewMovableWithMouse;
			_defaultHotkeyContext = new HotkeyDefaultWindowContext(this);

			// Set up events for the view, so the presenter can forward them
			view.FormClosed += OnViewFormClosed;
			view.Minimized += OnViewMinimized;
			view.Restored += OnViewRestored;
			view.Activated += OnViewActivated;
			view.WmActivated += OnViewWmActivated;
			view.WmDeactivated += OnViewWmDeactivated;
			view.VisibleChanged += OnViewVisibleChanged;
			view.Load += OnViewLoad;
			view.Shown += OnViewShown;
			view.HotkeyPressed += OnViewHotkeyPressed;
			view.HandleCreated += OnViewHandleCreated;

			// Registration happens before the presenter is bound to the thread, so the hotkey
			// manager holds this presenter even if binding then throws.
			hotkeyManager.RegisterEventGenerator(this);

			// Presenters are bound to threads directly through the service
			this.RegisterCurrentThreadPresenter();
		}

		// GetWindowCaption helper produces a string to be put in the taskbar's item
		protected static string GetWindowCaption(IDynamicCaptionWindow window) {
			if (window == null) throw new ArgumentNullException("window");
			return (!string.IsNullOrEmpty(window.WindowType) ? window.WindowType + ": " : "") + window.Caption;
		}

		#region Event handlers to produce proper presenter events

		private void OnViewLoad(object sender, EventArgs e) { OnLoad(); }
		private void OnViewHandleCreated(object sender, EventArgs e) { OnHandleCreated(); }
		private void OnViewShown(object sender, EventArgs e) { OnShown(); }
		private void OnViewVisibleChanged(object sender, EventArgs e) { OnVisibleChanged(); }
		private void OnViewWmDeactivated(object sender, EventArgs e) { OnWmDeactivated(); }
		private void OnViewWmActivated(IWindowOperations windowOperations, bool isSmallMessage) { OnWmActivated(isSmallMessage); }
		private void OnViewActivated(object sender, EventArgs e) { OnActivated(); }
		private void OnViewRestored(object sender, EventArgs e) { OnRestored(); }
		private void OnViewMinimized(object sender, EventArgs e) { OnMinimized(); }
		private void OnViewFormClosed(object sender, FormClosedEventArgs e) {
			SignalViewDestroyed();
		}

		/// <summary>
		/// Signals that the presenter should be destroyed (results in HandleViewDestroyed call)
		/// </summary>
		public void Destroy() {
			SignalViewDestroyed();
		}
		#endregion

		#region Dispose mechanism

		/// <summary>
		/// Destroys child presenters and raises PresenterDisposing
		/// </summary>
		protected virtual void HandleViewDestroyed() {
			// A failing child is logged and skipped so the remaining children and
			// PresenterDisposing still run.
			foreach (var childPresenter in _childPresenters) {
				try {
					childPresenter.HandleViewDestroyed();
				} catch (Exception e) {
					Logger.Error(e, "Exception while destroying presenter");
				}
			}

			RaisePresenterDisposing(this);
		}

		protected void AddDisposablePresenter(IDisposablePresenter presenter) {
			if (!_childPresenters.Contains(presenter))
				_childPresenters.Add(presenter);
		}

		protected bool RemoveDisposablePresenter(IDisposablePresenter presenter) {
			return _childPresenters.Remove(presenter);
		}
		#endregion

		#region Dispose events and caller methods

		public event Action<object> PresenterDisposing;
		protected virtual void RaisePresenterDisposing(object sender) {
			var handler = PresenterDisposing;
			if (handler == null) return;

			var todoList = handler.GetInvocationList();
			for (var i = 0; i < todoList.Length; i++) {
				var asyncHandler = todoList[i];
				// Each handler runs separately so one throwing handler does not stop the rest; the
				// count is 1-based, e.g. "#2/3".
				try { asyncHandler.DynamicInvoke(sender); } catch (Exception e) { Logger.Error(e, "Exception in one of the PresenterDisposing handlers (invocation #{0}/{1})", i + 1, todoList.Length); }
			}
		}

		// This is called from two places:
		// -> when the view's FormClosed event is raised
		// -> when the presenter is destroyed explicitly
		private void SignalViewDestroyed() {
			// Makes destruction run once even when FormClosed and Destroy both fire, or the posted
			// SignalViewDestroyed runs after a close.
			if (IsViewDestroyStarted) return;

			IsViewDestroyStarted = true;
			HandleViewDestroyed();
		}

		/// <summary>
		/// Schedules the view destruction and the termination of the presenter threads on the UI thread
		/// </summary>
		private void HandleUiThreadPostInit() {
			// Queued after the pending show or activate call, so these run once the dispatcher
			// moves past that call; destruction is signalled first, then the background thread and
			// finally the UI thread itself are terminated.
			_uiThread.BeginInvoke(new Action(SignalViewDestroyed), null);

			_uiThread.BeginInvoke(new Action(() => {
				if (_bgThread != null) _bgThread.Terminate();
				_uiThread.Terminate();
			}), null);
		}
		#endregion

		#region Activation and ActivationAndBlink

		public void ActivateView()
		{
			ActivateView(true);
		}

		public void ActivateView(bool stealFocus)
		{
			// Without a handle the view has not been shown on its UI thread yet, so activation is
			// queued there instead of called directly.
			if (!_view.IsHandleCreated) {
				_uiThread.BeginInvoke(new Action<IActivatableView>(v => v.ActivateView(stealFocus)), _view);
				// This call is still needed for correct window destruction when it's closed before first render
				HandleUiThreadPostInit();
			} else {
				_view.ActivateView(stealFocus);
			}

			// Runs on the calling thread right after queuing or activating, so in the queued case
			// it fires before the view is actually activated.
			if (_focusOnce) {
				_focusOnce = false;
				OnFirstTimeFocused();
			}
		}

		public void ActivateViewAndBlink() {
			ActivateView(false);
			// Replaces any earlier blinker each call; the previous one is no longer referenced
			// here.
			_forceWindowBlinker = new ForceWindowBlinker(_view);
			_forceWindowBlinker.FlashApplicationWindow();
		}

		private bool _focusOnce;
		private ForceWindowBlinker _forceWindowBlinker;

		/// <summary>
		/// FocusOnActivateOnce parameter will make the presenter focuse itself the first time
		/// only. Override this to define what happens then.
		/// </summary>
		protected virtual void OnFirstTimeFocused() {}

		#endregion

		#region Win Form helpers

		public DialogResult ShowDialog() {
			return ShowDialog(null);
		}

		public DialogResult ShowDialog(IWin32Window parent) {
			if (_view.IsHandleCreated) {
				return _view.ShowDialog(parent);
			} else {
				// Invoke blocks until the dialog closes; a result that is not a DialogResult maps
				// to None.
				var res = _uiThread.Invoke(new Func<IActivatableView, IWin32Window, DialogResult>((v, p) => (v.ShowDialog(p))), _view, parent);
				HandleUiThreadPostInit();
				return res is DialogResult ? (DialogResult)res : DialogResult.None;
			}
		}

		public bool IsHandleCreated { get { return _view.IsHandleCreated; } }
		public event EventHandler HandleCreated;
		private void OnHandleCreated() { if (HandleCreated != null) HandleCreated(this, EventArgs.Empty); }

		public event EventHandler Load;
		protected virtual void OnLoad() { if (Load != null) Load(this, EventArgs.Empty); }

		public void SetOwnerHandle(IntPtr ownerHandle) {
			// Without a handle the view has not been shown yet, so the owner is set on its UI thread,
			// ahead of the queued activation that first shows it.
			if (!_view.IsHandleCreated) {
				_uiThread.BeginInvoke(new Action<IWindowView>(v => v.SetOwnerHandle(ownerHandle)), _view);
				return;
			}
			_view.SetOwnerHandle(ownerHandle);
		}

		public bool InvokeRequired { get { return _view.InvokeRequired; } }

		public bool Visible { get { return _view.Visible; } set { _view.Visible = value; } }

		public IntPtr Handle { get { return _view.Handle; } }

		public IntPtr CachedHandle { get { return _view.CachedHandle; } }

		/// <summary>
		/// Close should be used to transition into the destroyal state
		/// It effectively calls Close on the view, which triggers FormClosed event (and appropriate callbacks)
		/// </summary>
		public void Close() {
			// Marshals to the view's thread without waiting; the FormClosed handler then starts
			// destruction.
			if (InvokeRequired) {
				BeginInvoke(new Action<IWindowView>(v => v.Close()), _view);
				return;
			}
			_view.Close();
		}

		public event EventHandler<EventArgs> Minimized;
		private void OnMinimized() { if (Minimized != null) Minimized(this, EventArgs.Empty); }

		public event EventHandler<EventArgs> Restored;
		private void OnRestored() { if (Restored != null) Restored(this, EventArgs.Empty); }

		public event EventHandler Activated;
		private void OnActivated() { if (Activated != null) Activated(this, EventArgs.Empty); }

		public event EventHandler Shown;
		protected virtual void OnShown() { if (Shown != null) Shown(this, EventArgs.Empty); }
		#endregion

		#region Win Form-like window helpers

		public FormWindowState WindowState { get { return _view.WindowState; } set { _view.WindowState = value; } }
		public void Minimize() {
			if (InvokeRequired) {
				BeginInvoke(new Action<IWindowView>(v => v.Minimize()), _view);
				return;
			}
			_view.Minimize();
		}
		public void Restore() {
			if (InvokeRequired) {
				BeginInvoke(new Action<IWindowView>(v => v.Restore()), _view);
				return;
			}
			_view.Restore();
		}

		public object Invoke(Delegate method, int msTimeout = 10000, params object[] args) { return _view.Invoke(method, msTimeout, args); }
		public IAsyncResult BeginInvoke(Delegate method, params object[] args) { return _view.BeginInvoke(method, args); }
		public IAsyncResult BeginInvokeHighPriority(Delegate method, params object[] args) { return _view.BeginInvokeHighPriority(method, args); }
		public event Action<IWindowOperations, bool> WmActivated;
		private void OnWmActivated(bool isSmallMessage) { if (WmActivated != null) WmActivated(this, isSmallMessage); }
		public event EventHandler WmDeactivated;
		private void OnWmDeactivated() { if (WmDeactivated != null) WmDeactivated(this, EventArgs.Empty); }
		public event EventHandler VisibleChanged;
		private void OnVisibleChanged() { if (VisibleChanged != null) VisibleChanged(this, EventArgs.Empty); }
		public void BringToFrontWithoutFocus() {
			// No handle means nothing to bring forward, and invoking on it would fail.
			if (!IsHandleCreated) return;

			try {
				if (InvokeRequired) {
					// Have to wait for completion, since otherwise object might be destroyed before completion of this command
					Invoke(new Action<IWindowView>(v => v.BringToFrontWithoutFocus()), 5000, _view);
					return;
				}
				_view.BringToFrontWithoutFocus();
			} catch (ObjectDisposedException) {
				// Object might be destroyed during this procedure
			} catch (InvalidOperationException) {
			}
		}
		#endregion

		#region Hotkeys

		public event RaisedEventHandler EventRaised;

		// This method provides extensibility for windows added to have additional context for their hotkeys
		protected virtual IEventContext GetWindowContext() {
			return _defaultHotkeyContext;
		}

		private bool OnEventRaised(IEvent raisedEvent, IEventContext context) {
			var handler = EventRaised;
			// With no subscribers the event counts as unhandled.
			if (handler == null) return false;

			var eventArgs = new RaisedEventArgs(raisedEvent, context);
			handler(this, eventArgs);
			return eventArgs.Handled;
		}

		private bool OnViewHotkeyPressed(Keys keyData) {
			return OnViewHotkeyPressed(keyData, GetWindowContext());
		}

		private bool OnViewHotkeyPressed(Keys keyData, IEventContext context) {
			var hotkeyEvent = new HotkeyEvent(keyData);
			return OnEventRaised(hotkeyEvent, context);
		}

		public bool AlwaysSendLastSingleButtonClicks { get; set; }
		public bool ResendUnhandledDoubleClicksAsSingle { get; set; }

		// Raises the click event using the default window context
		protected virtual bool OnViewMouseClicked(IMouseClickEvent clickEvent, MouseButtons lastButton) {
			return OnViewMouseClicked(clickEvent, lastButton, GetWindowContext());
		}

		protected virtual bool OnViewMouseClicked(IMouseClickEvent clickEvent, MouseButtons lastButton, IEventContext context) {
			// Register primary event
			bool ret = OnEventRaised(clickEvent, context);

			// Resend an unhandled double click as a single one
			if (clickEvent.DoubleClick && !ret && ResendUnhandledDoubleClicksAsSingle) {
				// Resent as a single click keeping the same buttons and modifiers.
				var singleClickEvent = new MouseClickEvent(clickEvent.Buttons, false, clickEvent.ModifierKeys);
				ret = OnEventRaised(singleClickEvent, context);
			}

			// Allow to bypass last button click
			if (lastButton != clickEvent.Buttons && !ret && AlwaysSendLastSingleButtonClicks) {
				var lastButtonEvent = new MouseClickEvent(lastButton, clickEvent.DoubleClick, clickEvent.ModifierKeys);
				ret = OnViewMouseClicked(lastButtonEvent, lastButton, context);
			}
			
			return ret;
		}
		#endregion

		#region MousableWindow support

		public bool MoveViewWithMouse {
			get {
				// Views that do not support mouse moving report false and ignore writes.
				return _mousableView != null && _mousableView.MoveViewWithMouse;
			}
			set {
				if (_mousableView == null) return;

				_mousableView.MoveViewWithMouse = value;
			}
		}

		public System.Windows.Input.ModifierKeys ActivationModifiers {
			get {
				return _mousableView == null ? System.Windows.Input.ModifierKeys.None : _mousableView.ActivationModifiers;
			}
			set {
				if (_mousableView == null) return;
				_mousableView.ActivationModifiers = value;
			}
		}
		#endregion

		public bool IsViewDestroyStarted { get; private set; }
	}
}
