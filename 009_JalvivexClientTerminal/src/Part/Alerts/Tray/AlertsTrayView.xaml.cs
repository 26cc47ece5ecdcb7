/*
 * Code-behind for the alerts tray popup: it builds its view model on this element's dispatcher,
 * then hands itself to that view model once the tray host assigns a visibility manager.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.Tray;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray
{
    public partial class AlertsTrayView : ITrayContent
    {
        private ITrayContentVisibilityManager _visibilityManager;

        public AlertsTrayView()
        {
            ViewModel = AlertsTrayViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public AlertsTrayViewModel ViewModel { get; }

        public ITrayContentVisibilityManager VisibilityManager
        {
            get
            {
                return _visibilityManager;
            }
            set
            {
                _visibilityManager = value;
                // The manager is stored before Init because Init may show the popup at once
                // through this view's VisibilityManager; reversing the two lines would reach a
                // null manager whenever an unseen message-box alert already exists.
                ViewModel.Init(this);
            }
        }
    }
}
