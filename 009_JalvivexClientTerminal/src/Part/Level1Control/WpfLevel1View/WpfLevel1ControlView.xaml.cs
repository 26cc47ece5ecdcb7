/*
 * A WPF control that hands its work to a row view model created on the control's Dispatcher.
 * Attach stores the observer and passes the model and activator to the view model. The Loaded
 * event reaches the observer only if Attach ran first. Detach and ApplySettings delegate to the
 * view model.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Utils;
using Jalvivex.Config;

namespace Jalvivex.ClientTerminal.Part.Level1Control.WpfLevel1View
{
    /// <summary>
    /// Логика взаимодействия для WpfLevel1ControlView.xaml
    /// </summary>
    public partial class WpfLevel1ControlView : UserControl, ILevel1ControlView
    {
        /// <summary>
        /// Stays null until Attach is called.
        /// </summary>
        private ICommonRowControlObserver observer;
        public CommonRowControlViewModel<Level1Row> ViewModel { get; private set; }

        public WpfLevel1ControlView()
        {
            ViewModel = CommonRowControlViewModel<Level1Row>.Create(new WpfDispatcherProvider(Dispatcher));

            Loaded += OnLoad;
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // If the control loads before Attach, the load is not reported.
            if (observer != null)
            {
                observer.HandleLoaded();
            }
        }

        public void Attach(ICommonRowControlObserver level1Observer, Level1Row level1ControlModel, IActivator activator)
        {
            observer = level1Observer;
            ViewModel.Attach(level1ControlModel, activator);
        }

        public void Detach()
        {
            ViewModel.Detach();
        }


        public void ApplySettings(ILevel1ControlSettingsFrontend controlSettings)
        {
            // Only the grid part of the settings reaches the view model.
            ViewModel.ApplySettings(controlSettings.GridSettings);
        }
    }
}
