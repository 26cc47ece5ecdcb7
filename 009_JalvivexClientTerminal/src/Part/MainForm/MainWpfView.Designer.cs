using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Part.LinkSettings;
using Jalvivex.ClientTerminal.Part.MainControl;
using Jalvivex.ClientTerminal.Part.NotifyIcon;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.WindowMenu;
using Timer = System.Windows.Forms.Timer;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    public partial class MainWpfView : SettingsAwareWpfWindow, IMainFormView
    {
        Dispatcher IMainFormView.Dispatcher => Dispatcher;

        void Framework.Manager.Views.IWindowOperations.Close() { Close(); }

        event EventHandler Framework.Manager.Views.IWindowOperations.Activated
        {
            add { Activated += value; }
            remove { Activated -= value; }
        }
    }
}
