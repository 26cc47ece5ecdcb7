using System;
using System.Collections.Generic;
using System.Drawing;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;

namespace Jalvivex.ClientTerminal.Part.WindowCrashDialog
{
	/// <summary>
	///   Represents crash dialog presenter in MVP pattern, acting as short-living window to inform user about error in other window(s).
	///   This presenter actually contains data about the window which was crashed,
	///   exposed through <see cref="IWindowRestoreInfo"/>.
	/// </summary>
	public class WindowCrashDialogPresenter : ManagedPresenterBase, IWindowRestoreInfo
	{
		private readonly Type presenterType;
		private readonly Dictionary<string, object> presenterParameters;
		private readonly ISettings windowSettings;
		private readonly string windowCaption;
		private readonly WindowCrashDialogView view;
		private readonly Rectangle? ownerRect;

		/// <summary>
		///   Creates instance of <see cref="WindowCrashDialogPresenter"/> based on <paramref name="exception"/> and
		///   aims to display it to the user, and optionally saves some additional data from <paramref name="windowPresenter"/> how it is presented in terms of window restore.
		/// </summary>
		/// <param name="exception">The exception to be shown to user.</param>
		/// <param name="windowPresenter">The window presenter to be used as a predecessor for crash dialog presenter in terms of window restore data.</param>
		/// <param name="hotkeyManager">The system-wide manager of hotkeys to localize hotkeys for crash dialog view.</param>
		public WindowCrashDialogPresenter(Exception exception, IManagedPresenter windowPresenter, IHotkeyManager hotkeyManager)
			: this(new WindowCrashDialogView(exception, GetExceptionAdvice(exception), GetWindowCaption(windowPresenter), windowPresenter is ISettingsAwareWindow), hotkeyManager)
		{
			if (windowPresenter == null) throw new ArgumentNullException("windowPresenter");
			if (hotkeyManager == null) throw new ArgumentNullException("hotkeyManager");

			this.windowCaption = GetWindowCaption(windowPresenter);
			// The owner's rectangle is stored now because the crashed window may be gone by the
			// time this dialog is shown.
			this.ownerRect = DialogCenteringService.GetWindowRect(windowPresenter.CachedHandle);

			presenterType = windowPresenter.GetType();
			// Type, parameters and optional settings are kept so the crashed window can be
			// reopened through IWindowRestoreInfo.
			presenterParameters = windowPresenter.Parameters;
			var settingsAware = windowPresenter as ISettingsAwareWindow;
			if (settingsAware != null)
			{
				windowSettings = settingsAware.GetSettings();
			}
		}

		private static string GetExceptionAdvice(Exception exception)
		{
			// Advice is given only for this exact exception type thrown from the WPF render
			// channel flush; any other exception gets null.
			if (exception.GetType() == typeof(OutOfMemoryException) && exception.StackTrace.Contains("System.Windows.Media.Composition.DUCE.Channel.SyncFlush()")) // this is an issue appearing normally due to outdated video card or drivers
			{
				return "This is a known issue caused by outdated video card or drivers.\r\nUpdating the video card drivers can solve the issue.";
			}

			return null;
		}

		private WindowCrashDialogPresenter(WindowCrashDialogView view, IHotkeyManager hotkeyManager)
			: base(view, null, hotkeyManager)
		{
			if (view == null) throw new ArgumentNullException("view");

			this.view = view;
			// Reads the virtual WindowType and Caption from a constructor, before the public
			// constructor has assigned windowCaption.
			view.Title = WindowType + " " + Caption;
		}

		protected override void OnShown()
		{
			base.OnShown();
			// If no owner rectangle could be read, the dialog keeps its default position.
			if (!ownerRect.HasValue) return;
			DialogCenteringService.CenterWindow(Handle, ownerRect.Value);
		}

		/// <inheritdoc/>
		public override bool IsSame(Dictionary<string, object> parameters)
		{
			// Never matches, so every crash gets its own dialog instead of reusing an open one.
			return false;
		}

		/// <inheritdoc/>
		public override object[] Additional
		{
			get { return new object[0]; }
		}

		/// <inheritdoc/>
		public override string Caption
		{
			get { return windowCaption; }
		}

		/// <inheritdoc/>
		public override string WindowType
		{
			get
			{
				return "Error in window";
			}
		}

		/// <inheritdoc />
		public Type PresenterType
		{
			get { return presenterType; }
		}

		/// <inheritdoc />
		public Dictionary<string, object> PresenterParameters
		{
			get { return presenterParameters; }
		}

		/// <inheritdoc />
		public ISettings WindowSettings
		{
			get { return windowSettings; }
		}

		/// <summary>
		///   Event which is fired when current presenter is being closed because of user interaction.
		///   Event arguments is the value indicating if caller should try to restore the old window state.
		/// </summary>
		public event WindowCrashDialogCloseHandler DialogClosed;

		protected virtual void OnDialogClosed(bool restorewindow)
		{
			WindowCrashDialogCloseHandler handler = DialogClosed;
			if (handler != null) handler(this, restorewindow);
		}
		protected override void HandleViewDestroyed()
		{
			// A dialog closed without a result counts as false, so the window is not restored.
			OnDialogClosed(view.MyDialogResult.GetValueOrDefault());
			base.HandleViewDestroyed();
		}

		/// <inheritdoc/>
		public override event EventHandler CaptionChanged;
	}
}
