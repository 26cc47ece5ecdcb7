/*
 * Prepares a thread to host WinForms and WPF windows and sends its unhandled exceptions to logging
 * and an optional crash dialog. InitUIThread must run on the thread that will show the windows,
 * because the dispatcher and synchronization context it installs belong to the calling thread.
 * StopUIThread, called on that thread, ends both message loops there.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Part.WindowCrashDialog;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public class UIThreadHelper
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// May be null or set later; both exception handlers read it only when an exception
        /// arrives.
        /// </summary>
        private IWindowCrashDialogService crashDialogService;

        public void SetCrashDialogService(IWindowCrashDialogService crashDialogService)
        {
            this.crashDialogService = crashDialogService;
        }

        // Sets up the core of the environment for the current thread
        public void InitUIThread() {
            // DispatcherSynchronizationContext required for asynchronous invokes
            SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(System.Windows.Threading.Dispatcher.CurrentDispatcher));
            Application.ThreadException += OnApplicationThreadException;

            // Use '.' as the decimal separator
            Application.CurrentCulture = new CultureInfo("en-US") { NumberFormat = { NumberDecimalSeparator = "." } };

            Application.EnableVisualStyles();
            // This setting must be applied before the thread creates its first window, otherwise
            // WinForms throws InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);

            // At last pass on the WPF dispatcher exception handling to mimic .NET's ones
            System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException += OnCurrentDispatcherUnhandledException;
        }

        // Stops the UI thread
        public void StopUIThread() {
            // Ends the WinForms loop and also shuts down the WPF dispatcher that InitUIThread used
            // for this thread.
            Application.ExitThread();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        private void OnCurrentDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            // log
            logger.Fatal(e.Exception, "UI thread \"{0}\" WPF unhandled exception", System.Threading.Thread.CurrentThread.Name);

            // crash dialog
            if (crashDialogService != null) {
                crashDialogService.ShowWindowCrashDialog(e.Exception);
            }

            // terminate gracefully
            e.Dispatcher.InvokeShutdown();
            // Marking it handled keeps the exception from being rethrown out of the dispatcher
            // loop once the shutdown is queued.
            e.Handled = true;
        }

        private void OnApplicationThreadException(object sender, ThreadExceptionEventArgs args) {
            // log
            logger.Fatal(args.Exception, "UI thread \"{0}\" unhandled exception", Thread.CurrentThread.Name);

            // crash dialog
            if (crashDialogService != null) {
                crashDialogService.ShowWindowCrashDialog(args.Exception);
            }

            // terminate gracefully
            Application.ExitThread();
        }
    }
}
