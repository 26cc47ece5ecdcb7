/*
 * Declares the main window's view contract. It merges the window, activation, hotkey and
 * settings-form interfaces with IWin32Window. It adds observer attach and detach, settings
 * application, access to the window menu and main control views, and a WPF Dispatcher.
 */
using System.Windows.Forms;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.MainControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.WindowMenu;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    public interface IMainFormView : IWindowView,
        IWindowOperations,
        IWin32Window,
        IActivatableView,
        IHotkeySource,
        ISettingsAwareForm
    {
        void Attach(IMainFormObserver mainFormObserver);
        void Detach();
        void ShowMessageAndCloseWithoutQuestions(string message);
        IWindowMenuView GetWindowMenuView();
        void ApplySettings(IMainFormSettingsFrontend settings);
        /// <summary>
        /// Has the FormClosingEventHandler signature, so it can be subscribed directly to a form's
        /// FormClosing event.
        /// </summary>
        void OnMainViewFormClosing(object sender, FormClosingEventArgs e);
        MainControlView GetMainControlView();
        Dispatcher Dispatcher { get; }
    }
}
