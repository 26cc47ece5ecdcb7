/*
 * WPF code-behind that creates its view model once, before InitializeComponent runs. It hands the
 * view model the control's own Dispatcher, wrapped as a dispatcher provider, and exposes it
 * through a read-only property.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.Level2.Level1BidAskControl
{
    public partial class Level1BidAskControlView : UserControl
    {
        private readonly Level1BidAskControlViewModel viewModel;

        public Level1BidAskControlView()
        {
            viewModel = Level1BidAskControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            this.InitializeComponent();
        }

        public Level1BidAskControlViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }
    }
}
