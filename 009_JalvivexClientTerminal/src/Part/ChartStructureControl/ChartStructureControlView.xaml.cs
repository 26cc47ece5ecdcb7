/*
 * A WPF control that owns its view model, which is created with a dispatcher wrapper for this
 * control and disposed along with it.
 */
using System;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    public partial class ChartStructureControlView : UserControl, IDisposable
    {
        private readonly ChartStructureControlViewModel viewModel;

        public ChartStructureControlView()
        {
            // The view model is created before InitializeComponent runs, so it already exists
            // while the XAML content loads.
            viewModel = ChartStructureControlViewModel.Create(new WpfDispatcherProvider(this.Dispatcher));
            InitializeComponent();
        }

        public ChartStructureControlViewModel ViewModel => viewModel;
        
        public void Dispose()
        {
            viewModel.Dispose();
        }
    }
}
