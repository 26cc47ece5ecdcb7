using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    /// <summary>
    /// The new highs and new lows side by side; picking a row selects its ticker.
    /// </summary>
    public partial class NewHighNewLowControlView : UserControl, INewHighNewLowControlView
    {
        public NewHighNewLowControlView()
        {
            ViewModel = NewHighNewLowControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public INewHighNewLowControlViewModel ViewModel { get; }
    }
}
