/*
 * Hosts a watch-list grid in a WPF user control, building its view model on the control's own
 * dispatcher. An observer attached through Attach gets a notice when the control loads, and
 * releasing Delete removes the selected rows through the view model. Dispose releases the grid,
 * then the view model, then the base control.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    public partial class WatchListControlView : DisposingUserControl, IWatchListControlView
    {
        private IWatchListControlObserver observer;

        public IWatchListControlViewModel ViewModel { get; private set; }

        public WatchListControlView()
        {
            ViewModel = WatchListControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            InitializeComponent();

            Loaded += OnWatchListControlWpfViewLoaded;
        }

        private void OnWatchListControlWpfViewLoaded(object sender, RoutedEventArgs e)
        {
            // If Attach has not run before Loaded fires, the load notice is dropped, not queued.
            if (observer != null)
                observer.HandleViewLoaded();
        }

        public void Attach(IWatchListControlObserver observer)
        {
            this.observer = observer;
        }

        public override void Dispose()
        {
            WatchListDataGrid.Dispose();
            ViewModel.Dispose();

            base.Dispose();
        }

        private void OnWatchListDataGridKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && (WatchListDataGrid.SelectedItems.Count > 0))
            {
                // OfType keeps only Level1Row entries, so other selected objects are skipped.
                var watchItems = WatchListDataGrid
                    .SelectedItems
                    .OfType<Level1Row>()
                    .ToList();

                // DeleteRows is called only when at least one selected item is a Level1Row.
                if (watchItems.Count > 0)
                    ViewModel.DeleteRows(watchItems);
            }
        }
    }
}
