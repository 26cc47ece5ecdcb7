/*
 * Creates its AlertsChartCreatorViewModel from this control's own Dispatcher and binds the
 * control's DataContext to it, so the XAML binds against the same view model that
 * AlertsCreatorModifier reaches through ViewModel.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier
{
    /// <summary>
    /// Interaction logic for AlertsChartCreatorView.xaml
    /// </summary>
    public partial class AlertsChartCreatorView : UserControl
    {
        public AlertsChartCreatorView()
        {
            ViewModel = AlertsChartCreatorViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            InitializeComponent();
            this.SetBinding(DataContextProperty, new System.Windows.Data.Binding { Source = ViewModel });
        }
        public AlertsChartCreatorViewModel ViewModel { get; }
    }
}
