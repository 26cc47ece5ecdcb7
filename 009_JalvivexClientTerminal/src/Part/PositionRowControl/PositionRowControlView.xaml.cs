/*
 * Shows one position as a row by handing its work to a generic common-row view model bound to this
 * control's dispatcher. A caller attaches an observer, a position model and an activator, can push
 * grid settings, and later detaches. When the control loads, it tells the observer, if one is
 * attached.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.PositionRowControl
{
    public partial class PositionRowControlView : UserControl, IPositionRowControlView
    {
        #region Private fields

        ICommonRowControlObserver observer;

        #endregion Private fields

        public PositionRowControlView()
        {
            // The view model is created before InitializeComponent, so ViewModel is already set
            // while the XAML content is built.
            ViewModel = CommonRowControlViewModel<CommonRowControl.Model.PositionRow>.Create(new WpfDispatcherProvider(Dispatcher));
            Loaded += OnLoad;
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // If Loaded fires before Attach, observer is still null and the event is dropped. It
            // is not replayed later.
            if (observer != null)
            {
                observer.HandleLoaded();
            }
        }

        public CommonRowControlViewModel<CommonRowControl.Model.PositionRow> ViewModel { get; private set; }

        public void Attach(ICommonRowControlObserver rowobserver, CommonRowControl.Model.PositionRow model, IActivator activator)
        {
            observer = rowobserver;
            ViewModel.Attach(model, activator);
        }

        public void Detach()
        {
            // Only the view model is detached. The observer reference stays set, so a later Loaded
            // still reaches the old observer.
            ViewModel.Detach();
        }

        public void ApplySettings(IPositionRowControlSettingsFrontend controlSettings)
        {
            ViewModel.ApplySettings(controlSettings.GridSettings);
        }
    }
}
