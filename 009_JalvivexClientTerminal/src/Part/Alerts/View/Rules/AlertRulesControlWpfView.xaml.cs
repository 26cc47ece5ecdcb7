using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    public partial class AlertRulesControlWpfView : DisposingUserControl, IAlertRulesControlView
    {
        private readonly AlertRulesControlWpfViewModel _viewModel;

        public AlertRulesControlWpfView()
        {
            // The view model gets this control's dispatcher, so its updates run on the UI thread
            // that owns the view.
            _viewModel = AlertRulesControlWpfViewModel.Create(new Framework.Threading.Wpf.WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public override void Dispose()
        {
            _viewModel.Dispose();
            // The grid is looked up in the visual tree, which holds it only once its tab has been
            // shown; a grid never shown was never loaded, so it has nothing to release.
            var dataGrid = VisualTreeHelperEx.FindDescendantByType<SettingsAwareWpfDataGrid>(this);
            dataGrid?.Dispose();
            base.Dispose();
        }

        public AlertRulesControlWpfViewModel ViewModel => _viewModel;
    }
}
