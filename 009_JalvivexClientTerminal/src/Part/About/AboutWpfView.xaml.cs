using System.Windows;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;
using Jalvivex.ClientTerminal.Framework.Updates;

namespace Jalvivex.ClientTerminal.Part.About
{
    /// <summary>
    /// The about box: the terminal's version and a check for updates that offers skipped versions again.
    /// </summary>
    public partial class AboutWpfView : ManagedWpfViewBase
    {
        private readonly IUpdateManager updateManager;

        public AboutWpfView(IUpdateManager updateManager)
        {
            this.updateManager = updateManager;
            InitializeComponent();
            VersionText.Text = "Version " + Properties.Version.Number;
        }

        private void OnCheckForUpdatesClick(object sender, RoutedEventArgs e)
        {
            updateManager.CheckForUpdates(Handle, true);
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
