/*
 * Code-behind for the linker control. It creates its view model through the auto-notify proxy
 * creator before InitializeComponent runs, so the view model already exists when the XAML loads. A
 * button click opens a submenu and a popup together, and closing the submenu closes the popup.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.CustomControl.LinkerControl
{
    /// <summary>
    /// Interaction logic for LinkerControlView.xaml
    /// </summary>
    public partial class LinkerControlView : UserControl, ILinkerControlView
    {
        public LinkerControlViewModel ViewModel { get; private set; }

        public LinkerControlView()
        {
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<LinkerControlViewModel>();
            InitializeComponent();
        }

        private void LinkerControlButtonClick(object sender, RoutedEventArgs e)
        {
            // Both are opened here, and LinkerControlSubmenuClosed closes the popup again, so the
            // popup stays in step with the submenu.
            TopContainer.IsSubmenuOpen = true;
            Popup.IsOpen = true;
        }

        private void LinkerControlSubmenuClosed(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1806:DoNotIgnoreMethodResults")]
        public void Dispose()
        {
            ViewModel.Dispose();
        }
    }
}
