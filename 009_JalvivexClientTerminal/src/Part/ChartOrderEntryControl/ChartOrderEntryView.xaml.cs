/*
 * Creates the order-entry control's view model and exposes it. Dispose is forwarded to the view
 * model.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    using System.Windows.Controls;

    using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

    public partial class ChartOrderEntryView : UserControl, IChartOrderEntryView
    {
        private readonly ChartOrderEntryViewModel viewModel;

        public ChartOrderEntryView()
        {
            // The view model gets this control's Dispatcher and exists before InitializeComponent,
            // so XAML bindings can use it.
            viewModel = ChartOrderEntryViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public ChartOrderEntryViewModel ViewModel
        {
            get { return viewModel; }
        }

        public void Dispose()
        {
            viewModel.Dispose();
        }
    }
}
