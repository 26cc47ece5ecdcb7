using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.ManualTradeControl
{
    public partial class ManualTradeControlView : UserControl, IManualTradeControlView
    {
        public ManualTradeControlView()
        {
            // The view model exists before InitializeComponent, as the XAML binds to it.
            ViewModel = ManualTradeControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public ManualTradeControlViewModel ViewModel { get; private set; }
    }
}
