namespace Jalvivex.ClientTerminal.Part.ChartOrderSettingsControl
{
    using System.Windows.Controls;

    /// <summary>
    /// Panel of the chart's trading line settings; its content binds to ViewModel.
    /// </summary>
    public partial class ChartOrderSettingsView : UserControl
    {
        public ChartOrderSettingsView()
        {
            ViewModel = ChartOrderSettingsViewModel.Create();
            InitializeComponent();
            DataContext = ViewModel;
        }

        public ChartOrderSettingsViewModel ViewModel { get; }
    }
}
