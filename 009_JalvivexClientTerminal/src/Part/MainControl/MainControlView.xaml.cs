using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    /// <summary>
    /// The account summary of the main window, one row per market; its DataContext is the MainControlViewModel that MainControlPresenter sets.
    /// </summary>
    public partial class MainControlView : UserControl
    {
        public MainControlView()
        {
            InitializeComponent();
        }
    }
}
