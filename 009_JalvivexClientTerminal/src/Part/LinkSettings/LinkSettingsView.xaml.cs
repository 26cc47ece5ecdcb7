/*
 * WPF code-behind that creates its view model once, before InitializeComponent runs. It passes in
 * the control's Dispatcher, wrapped as a dispatcher provider, and exposes the view model
 * read-only.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.LinkSettings
{
    public partial class LinkSettingsView : UserControl
    {
        private readonly LinkSettingsViewModel viewModel;

        public LinkSettingsView()
        {
            viewModel = LinkSettingsViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public LinkSettingsViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }
    }
}
