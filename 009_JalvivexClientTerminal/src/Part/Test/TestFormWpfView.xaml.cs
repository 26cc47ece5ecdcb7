/*
 * A WPF view that owns one view model, exposes it read-only and sets fixed numbers on it when Go
 * is clicked.
 */
using System.Windows;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;

namespace Jalvivex.ClientTerminal.Part.Test
{
    /// <summary>
    /// Логика взаимодействия для TestFormWpfView.xaml
    /// </summary>
    public partial class TestFormWpfView : ManagedWpfViewBase
    {
        private readonly TestFormWpfViewModel viewModel;

        public TestFormWpfView()
        {
            // Created before InitializeComponent, so ViewModel is already non-null while the
            // markup loads.
            this.viewModel = TestFormWpfViewModel.Create();

            InitializeComponent();
        }

        public TestFormWpfViewModel ViewModel => this.viewModel;

        private void OnGoClick(object sender, RoutedEventArgs e)
        {
            // Value is set to 20 before MaxValue becomes 100.
            this.viewModel.Value = 20;
            this.viewModel.MaxValue = 100;
        }
    }
}
