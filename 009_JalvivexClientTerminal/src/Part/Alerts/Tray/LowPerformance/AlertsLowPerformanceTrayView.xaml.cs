/*
 * Code-behind for the low-performance variant of the alerts tray popup; it creates its own view
 * model on this element's dispatcher and passes itself to that view model after the tray host
 * supplies a visibility manager.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.Tray;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray.LowPerformance
{
    public partial class AlertsLowPerformanceTrayView :  ITrayContent
    {
        private ITrayContentVisibilityManager _visibilityManager;

        public AlertsLowPerformanceTrayView()
        {
            ViewModel = AlertsLowPerformanceTrayViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public AlertsLowPerformanceTrayViewModel ViewModel { get; }

        public ITrayContentVisibilityManager VisibilityManager
        {
            get
            {
                return _visibilityManager;
            }
            set
            {
                _visibilityManager = value;
                // The manager is stored first, so it can already be read through this view when
                // Init receives it.
                ViewModel.Init(this);
            }
        }
    }
}
