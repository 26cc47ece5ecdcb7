/*
 * Drives the main window. The constructor attaches itself to the view, subscribes to the server
 * multiplexor's user-kicked event, registers itself as the close manager's main window and creates
 * a window-menu presenter that it hands to AddDisposablePresenter. Settings arrive through a
 * SimpleSettingsApplier that forwards them to the view. The about box and the time zone warning
 * each run on their own background STA thread, and InvokeIfRequired moves other work onto the
 * view's thread. HandleViewDestroyed reverses the subscription and the view attachment set up in
 * the constructor.
 */
namespace Jalvivex.ClientTerminal.Part.MainForm
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;

    using Jalvivex.Common.MarketDateTime;
    using Jalvivex.ClientApi.Auth;
    using Jalvivex.ClientTerminal.Framework;
    using Jalvivex.ClientTerminal.Framework.Hotkeys;
    using Jalvivex.ClientTerminal.Framework.Layout;
    using Jalvivex.ClientTerminal.Framework.Manager;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using Jalvivex.ClientTerminal.Framework.Settings;
    using Jalvivex.ClientTerminal.Framework.Settings.Applier;
    using Jalvivex.ClientTerminal.Framework.Updates;
    using Jalvivex.ClientTerminal.Framework.Wpf;
    using Jalvivex.ClientTerminal.Part.About;
    using Jalvivex.ClientTerminal.Part.RussianTimeZoneUpdateForm;
    using Jalvivex.ClientTerminal.Part.Settings;
    using Jalvivex.ClientTerminal.Part.Settings.Common;
    using Jalvivex.ClientTerminal.Part.WindowMenu;
    using Jalvivex.ClientTerminal.Part.WpfMessageBoxForm;

    /// <summary>
    /// Presenter for MainForm.
    /// </summary>
    [SettingsInstallerType(typeof(MainFormSettingsInterfaceInstaller))]
    [SettingsInterfaceInstallerType(typeof(MainFormSettingsInterfaceInstaller))]
    public abstract class MainFormPresenter : ManagedPresenterBase, IMainFormObserver, ISettingsAwareWindow<MainFormSettings>
    {
        /// <summary>
        /// Returned by PersistId, so every instance reports the same id.
        /// </summary>
        public const string MainWindowPersistId = "Main";
        /// <summary>
        /// Settings applier for main form settings.
        /// </summary>
        private readonly SimpleSettingsApplier<MainFormSettings> settingsApplier;

        private readonly IMainFormView view;
        private readonly IServersMultiplexor serversMultiplexor;
        private readonly IUpdateManager updateManager;
        private readonly ICloseMinimizeManager closeManager;

        /// <summary>
        /// The open about window, or null; it is assigned on the about box's own thread and cleared
        /// by its Closed handler.
        /// </summary>
        private AboutWpfView aboutBox;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MainFormPresenter"/> class.
        /// </summary>
        /// <param name='view'>
        /// View.
        /// </param>
        /// <param name='serversMultiplexor'>
        /// Authentication service.
        /// </param>
        /// <param name="windowManager"> Window Manager.</param>
        /// <param name="closeManager">Close manager.</param>
        /// <param name="hotkeyManager">Hotkey Manager</param>
        /// <param name="updateManager">Manager of the NetSparkle update manager</param>
        /// <param name="layoutManager">Layout Manager</param>
        protected MainFormPresenter(
            IMainFormView view,
            IServersMultiplexor serversMultiplexor,
            IWindowManagerEx windowManager,
            ICloseMinimizeManager closeManager,
            IHotkeyManager hotkeyManager,
            IUpdateManager updateManager,
            ILayoutManager layoutManager)
            : base(view, null, hotkeyManager)
        {
            this.view = view;
            // Registers this presenter with the view; HandleViewDestroyed calls Detach to reverse
            // it.
            this.view.Attach(this);

            // ApplySettings is the callback this applier invokes with the old and new settings.
            this.settingsApplier = new SimpleSettingsApplier<MainFormSettings>(ApplySettings);

            this.serversMultiplexor = serversMultiplexor;
            // Unsubscribed in HandleViewDestroyed; without that, the multiplexor's event would
            // keep a reference to this presenter after the view is gone.
            this.serversMultiplexor.CurrentUserKicked += this.OnAuthServiceCurrentUserKicked;
            this.updateManager = updateManager;
            this.closeManager = closeManager;
            // The minimize, restore and bring-to-front handlers below all delegate to this close
            // manager.
            this.closeManager.MainWindow = this;
            var windowMenuPresenter = new WindowMenuPresenter(windowManager, view.GetWindowMenuView(), this, layoutManager, closeManager);
            // The window-menu presenter is kept in no field here; AddDisposablePresenter receives
            // the only reference this class creates.
            this.AddDisposablePresenter(windowMenuPresenter);
        }

        /// <summary>
        /// Applies main form settings
        /// </summary>
        /// <param name="oldSettings">Old settings</param>
        /// <param name="newSettings">New settings</param>
        protected virtual void ApplySettings(MainFormSettings oldSettings, MainFormSettings newSettings)
        {
            // Two view overloads are called in this order: first the WindowSettings part, then the
            // full settings object.
            this.view.ApplySettings(newSettings.WindowSettings);
            this.view.ApplySettings(newSettings);
        }

        protected override void HandleViewDestroyed()
        {
            if (this.aboutBox != null)
            {
                // The about box was created on its own thread in ShowAboutBox, so Close is queued
                // through its BeginInvoke rather than called from here.
                this.aboutBox.BeginInvoke(new Action(this.aboutBox.Close));
            }
            // Reverses the constructor's subscription and view attachment before the base class
            // finishes its teardown.
            this.serversMultiplexor.CurrentUserKicked -= this.OnAuthServiceCurrentUserKicked;
            this.view.Detach();
            base.HandleViewDestroyed();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets view.
        /// </summary>
        protected IMainFormView View
        {
            get
            {
                return this.view;
            }
        }
        #endregion

        #region Handle events
        /// <summary>
        /// Process onClose event.
        /// </summary>
        /// <param name='sender'>
        /// Sender.
        /// </param>
        /// <param name='e'>
        /// Event args.
        /// </param>
        public void OnCloseMainForm(object sender, FormClosingEventArgs e)
        {
            // Forwards the closing event args unchanged to the view, which handles the close.
            this.view.OnMainViewFormClosing(sender, e);
        }
        #endregion

        #region IMainFormObserver Members

        /// <summary>
        /// Show AboutBox
        /// </summary>
        public void ShowAboutBox()
        {
            // Only one about box is created; a later call while it is open just activates the
            // existing one.
            if (this.aboutBox == null)
            {
                // The WPF about window is built on a new thread set to STA before Start, as WPF
                // requires; IsBackground keeps that thread from holding the process open.
                var thread = new System.Threading.Thread(
                    () =>
                    {
                        this.aboutBox = new AboutWpfView(this.updateManager);
                        // The base class's CachedHandle becomes the about window's owner.
                        this.aboutBox.SetOwnerHandle(this.CachedHandle);
                        // Clearing the field on close lets the next ShowAboutBox call create a
                        // fresh window.
                        aboutBox.Closed += (s, e) => this.aboutBox = null;
                        this.aboutBox.ActivateView();
                    })
                { IsBackground = true };
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
            }
            else
            {
                this.aboutBox.ActivateView();
            }
        }

        /// <summary>
        /// Check if Russian time zone update is installed
        /// </summary>
        public void CheckForRussianTimeZoneWindowsUpdateInstalled()
        {
            // Returns early when this market time zone's base offset is exactly three hours; any
            // other offset shows the warning.
            if (MarketTimeZones.GetMarketTimeZoneInfo(Jalvivex.Config.Enums.MajorMarkets.VIRTUAL).BaseUtcOffset == TimeSpan.FromHours(3)) // this will be true only if Windows update is installed
            {
                // no check is needed
                return;
            }
            // The warning box runs on its own background STA thread, so this method returns
            // without waiting for the user to press OK.
            var thread = new System.Threading.Thread(
                    () => WpfMessageBox.Show(
                        owner: this, 
                        caption: null, 
                        text: null, 
                        buttons: MessageBoxButtons.OK,
                        icon: MessageBoxIcon.Exclamation,
                        defaultButton: MessageBoxDefaultButton.Button1, 
                        messageView: new RussiaTimeZonesUpdateMessageView()
                        ))
            { IsBackground = true };
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
        }

        public void OnMinimizeAll()
        {
            this.closeManager.MinimizeAll();
        }

        public void OnRestoreAll()
        {
            this.closeManager.RestoreAll();
        }

        public void OnBringToFront()
        {
            this.closeManager.BringUpAll();
        }

        public bool DontAskOnExit { get; set; }

        public void NavigateToSupportWebPage()
        {
            Process.Start("http://support.example/support/?utm_source=terminal&utm_medium=button&utm_campaign=support");
        }

        public void InvokeIfRequired(Action action)
        {
            // Called off the view's thread, the method queues itself through the view's
            // BeginInvoke and returns at once, so the action runs later. On the view's thread the
            // check is false and the action runs immediately.
            if (this.view.InvokeRequired)
            {
                this.view.BeginInvoke(new Action(() => this.InvokeIfRequired(action)));
                return;
            }
            action();
        }

        #endregion

        private void OnAuthServiceCurrentUserKicked(object sender, UserKickedEventArgs userKickedEventArgs)
        {
            // Only AlreadyLoggedIn and InvalidVersion show a message and close the window without
            // a confirmation prompt; any other failure reason is ignored here.
            switch (userKickedEventArgs.ConnectionFailure)
            {
                case global::Jalvivex.Common.Transport.Tcp.Messages.ConnectionFailure.AlreadyLoggedIn:
                    this.View.ShowMessageAndCloseWithoutQuestions(Strings.T("Your session closed\nbecause you have logged in from another terminal"));
                    break;
                case global::Jalvivex.Common.Transport.Tcp.Messages.ConnectionFailure.InvalidVersion:
                    this.View.ShowMessageAndCloseWithoutQuestions(Strings.T("A new version with important updates has been released.\nPlease update the terminal."));
                    break;
            }
        }

        #region ISettingsAwareWindow interface implementation
        public string PersistId => MainWindowPersistId;

        /// <summary>
        /// Null, so these settings belong to no category.
        /// </summary>
        public string CategoryId => null;

        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        /// <summary>
        /// Returns true for any parameters, including an empty dictionary, so every comparison
        /// matches this main form.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            return true;
        }

        public override object[] Additional
        {
            // A new one-element array holding the view is built on every read.
            get { return new object[] { this.view }; }
        }

        public override string WindowType { get { return "Main Form"; } }
        public override event EventHandler CaptionChanged;
        /// <summary>
        /// This explicit non-generic property and the generic one below return the same applier
        /// instance.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier { get { return this.settingsApplier; } }

        public ISettingsApplier<MainFormSettings> SettingsApplier { get { return this.settingsApplier; } }
        #endregion
    }
}
