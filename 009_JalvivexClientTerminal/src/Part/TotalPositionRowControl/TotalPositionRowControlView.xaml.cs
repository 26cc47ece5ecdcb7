/*
 * Hosts the shared row view model typed for TotalPositionRow. The constructor creates it on this
 * control's dispatcher, and Attach hands it the model and activator and keeps the observer. Loaded
 * reports back to the observer, and ApplySettings forwards only the grid settings.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl
{
    /// <summary>
    /// The totals row under a positions table, drawn like a position row.
    /// </summary>
    public partial class TotalPositionRowControlView : UserControl, ITotalPositionRowControlView
    {
        private ICommonRowControlObserver observer;

        public TotalPositionRowControlView()
        {
            ViewModel = CommonRowControlViewModel<TotalPositionRow>.Create(new WpfDispatcherProvider(Dispatcher));
            // Loaded is hooked before InitializeComponent; if it fires before Attach, the observer
            // is still null and the call is skipped.
            Loaded += OnLoad;
            InitializeComponent();
        }

        public CommonRowControlViewModel<TotalPositionRow> ViewModel { get; }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            observer?.HandleLoaded();
        }

        public void Attach(ICommonRowControlObserver rowObserver, TotalPositionRow model, IActivator activator)
        {
            observer = rowObserver;
            ViewModel.Attach(model, activator);
        }

        public void Detach()
        {
            ViewModel.Detach();
        }

        public void ApplySettings(ITotalPositionRowControlSettingsFrontend settings)
        {
            ViewModel.ApplySettings(settings.GridSettings);
        }
    }
}
