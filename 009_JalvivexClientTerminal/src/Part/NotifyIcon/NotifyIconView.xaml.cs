/*
 * Code-behind that creates the tray view model on this view's dispatcher. It also sets up a
 * Windows Forms tray icon whose right click opens the TrayMenu context menu, with that menu bound
 * to the view model.
 */
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.NotifyIcon
{
    public partial class NotifyIconView
    {
        private NotifyIconViewModel viewModel;

        public NotifyIconView()
        {
            viewModel = NotifyIconViewModel.Create(new WpfDispatcherProvider(this.Dispatcher));
            InitializeComponent();

            // The tray icon opens TrayMenu on a right click; it is removed when this view's thread ends.
            var trayMenu = (ContextMenu)Resources["TrayMenu"];
            trayMenu.DataContext = viewModel;
            var trayIcon = new System.Windows.Forms.NotifyIcon { Icon = Properties.Resources.Jalvivex, Text = "Jalvivex", Visible = true };
            // Releasing any other button sets IsOpen to false, so a left click closes a menu that
            // is already open.
            trayIcon.MouseUp += (s, e) => trayMenu.IsOpen = e.Button == System.Windows.Forms.MouseButtons.Right;
            Dispatcher.ShutdownStarted += (s, e) => trayIcon.Dispose();
        }

        public NotifyIconViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }
    }
}
