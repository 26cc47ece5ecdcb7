using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.NotifyIcon
{
    public partial class NotifyIconView
    {
        private NotifyIconViewModel viewModel;

        public NotifyIconView()
        {
            // The view model is created before InitializeComponent so bindings set up in XAML find
            // it already in place.
            viewModel = NotifyIconViewModel.Create(new WpfDispatcherProvider(this.Dispatcher));
            InitializeComponent();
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
