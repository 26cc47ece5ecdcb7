/*
 * Shows a crash dialog for a failed window on its own STA dispatcher thread, and can recreate the
 * window afterwards. ShowWindowCrashDialog looks up the current thread's presenter, then starts
 * and prepares a new UI thread. It builds the dialog there with a hotkey manager that does
 * nothing, and registers the dialog with the close manager. When the dialog closes it is
 * unregistered; if a restore was chosen, RestoreWindow gets a presenter of the same type and
 * parameters and applies the saved settings. Failures in showing or restoring are logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Threading.Standalone;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Part.WindowCrashDialog {
    public class WindowCrashDialogService : IWindowCrashDialogService {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IWindowManager windowManager;
        private readonly UIThreadHelper uiHelper;
        private readonly ICloseMinimizeManager _closeManager;
        /// <summary>
        /// One static instance is shared by every dialog. It offers no commands, so the crash
        /// dialog has no hotkeys.
        /// </summary>
        private static readonly DummyHotkeyManager dummyHotkeyManager = new DummyHotkeyManager();

        public WindowCrashDialogService(IWindowManager windowManager, UIThreadHelper uiHelper, ICloseMinimizeManager closeManager) {
            this.windowManager = windowManager;
            this.uiHelper = uiHelper;
            _closeManager = closeManager;


            // Registers this service with the UI helper during construction.
            uiHelper.SetCrashDialogService(this);
        }

        public void ShowWindowCrashDialog(Exception exception) {
            // Looked up on the calling thread before the new thread starts, because the lookup is
            // per thread.
            var presenter = ThreadPresenterService.GetCurrentThreadPresenter();

            try {
                var uiThread = new SynchronizedDispatcherThreadEx(ApartmentState.STA, "UI Message Loop for " + typeof(WindowCrashDialogPresenter).Name, true);

                // Both calls are queued ahead of the Invoke below on the same dispatcher, so the
                // thread is registered and initialised before the dialog is built.
                uiThread.BeginInvoke(new Action(() => ThreadPresenterService.RegisterUIThreadForCurrentThread(uiThread)));
                uiThread.BeginInvoke(new Action(uiHelper.InitUIThread));

                // Invoke blocks until the dialog has been constructed on the new thread.
                var crashDialog = (WindowCrashDialogPresenter)uiThread.Invoke(
                    new Func<WindowCrashDialogPresenter>(() => new WindowCrashDialogPresenter(exception, presenter, dummyHotkeyManager)));

                crashDialog.DialogClosed += OnDialogPresenterDialogClosed;
                _closeManager.RegisterCrashPresenter(crashDialog);
                crashDialog.ActivateView();
            }
            catch (Exception crashException) {
                // Any failure leaves no dialog shown; the exception is logged and goes no further.
                logger.Error(crashException, "Exception while creating the window crash dialog");
            }
        }

        private void OnDialogPresenterDialogClosed(WindowCrashDialogPresenter sender, bool restoreWindow) {
            // Unregistered whether or not a restore follows.
            _closeManager.UnRegisterCrashPresenter(sender);
            if(!restoreWindow) {
                return;
            }

            try {
                RestoreWindow(windowManager, sender.PresenterType, sender.PresenterParameters, sender.WindowSettings);
            }
            catch(Exception restoreException) {
                logger.Error(restoreException, "Exception while restoring window {0}", sender.PresenterType.Name);
            }
        }

        /// <summary>
        /// Every member returns null or an empty array, and every registration is dropped.
        /// </summary>
        private class DummyHotkeyManager : IHotkeyManager {
            public IEventCommand this[string commandId] {
                get { return null; }
            }

            public IEventCommand[] GetCommands() {
                return new IEventCommand[0];
            }

            public void RegisterCommandProvider(ICommandProvider provider) {
                
            }

            public void RegisterEventGenerator(IEventGenerator generator) {
                
            }

            public void UnregisterEventGenerator(IEventGenerator generator) {
                
            }

            #pragma warning disable 67
            public event EventHandler NewSettings;
            #pragma warning restore 67

            ISettingsApplier ISettingsAware.SettingsApplier => SettingsApplier;

            public ISettingsApplier<HotkeyManagerSettings> SettingsApplier => null;

            public Type[] GetEventTypes() {
                return new Type[0];
            }
        }

        /// <summary>
        /// Restores a window to the state specified.  Currently this simply restores a window with its settings.
        /// </summary>
        public static void RestoreWindow(IWindowManager windowManager, Type presenterType, Dictionary<string, object> parameters, ISettings settings) {
            // Parameters may be null; they are passed on to the window manager unchecked.
            if(windowManager == null)
                throw new ArgumentNullException("windowManager");
            if(presenterType == null)
                throw new ArgumentNullException("presenterType");
            if(settings == null)
                throw new ArgumentNullException("settings");

            var presenter = windowManager.Get(presenterType, parameters);
            var settingsAware = presenter as ISettingsAwareWindow;
            // The InvalidOperationException thrown here is caught and logged by
            // OnDialogPresenterDialogClosed.
            if (settingsAware == null) {
                throw new InvalidOperationException("Can't restore window of type " + presenter.GetType().Name + 
                    " with settings, because it's not settings aware.");
            }
            // Settings are applied before activation, so the window appears in its restored state.
            settingsAware.ApplySettings(settings);
            settingsAware.ActivateView();
        }
    }
}
