/*
 * Builds the view model bound to this control's WPF dispatcher before InitializeComponent runs,
 * and exposes it to the presenter. Disposing the view disposes the view model.
 */
using System;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

namespace Jalvivex.ClientTerminal.Part.TwitterControl
{
    public partial class TwitterControlView : UserControl, IDisposable
    {
        private readonly TwitterControlViewModel viewModel;

        public TwitterControlView()
        {
            viewModel = TwitterControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public TwitterControlViewModel ViewModel => viewModel;

        public virtual void Dispose()
        {
            viewModel.Dispose();
        }
    }
}
