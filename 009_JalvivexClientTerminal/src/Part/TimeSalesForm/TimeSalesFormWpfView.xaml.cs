/*
 * Hosts a time-and-sales window that applies saved settings and exposes its ticker panel,
 * time-sales control and linker control through ITimesSalesFormView. ApplySettings passes the
 * window settings to the base class and points the link settings view at the saved persist id
 * under the "TimeSales" category. It then gives the grid column settings to the settings popup
 * through a collection proxy bound to this window's dispatcher.
 */
using Jalvivex.Common.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.CustomControl.SettingsPopup;
using Jalvivex.ClientTerminal.Part.LinkSettings;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.TimeSalesControl;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm
{
    public partial class TimeSalesFormWpfView : SettingsAwareWpfWindow, ITimesSalesFormView
    {
        public TimeSalesFormWpfView()
        {
            // The view model is assigned before InitializeComponent, so ViewModel is already
            // non-null while the XAML content is built.
            viewModel = TimeSalesFormViewModel.Create();
            InitializeComponent();
            // Created after InitializeComponent; ApplySettings depends on it to marshal grid
            // settings onto this window's thread.
            dispatcherProvider = new WpfDispatcherProvider(Dispatcher);
        }

        public TimeSalesFormViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }

        public void ApplySettings(TimeSalesFormSettings settings)
        {
            base.ApplySettings(settings.WindowSettings);

            LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
            LinkSettingsView.ViewModel.SelectedCategoryId = "TimeSales";

            // Runs on this window's dispatcher; called from another thread (the opening one, before
            // the window's dispatcher runs) it is queued there without waiting.
            dispatcherProvider.RunOnDispatcher(() => GridSettingsPopupApplySettings(settings.DisplaySettings.GridSettings),
                AsyncInvocationType.AsyncIfRequired, 5000, DispatcherPriority.Normal);
        }

        private void GridSettingsPopupApplySettings(IDataGridSettingsFrontend newSettings)
        {
            // The cast throws if the settings are not a DataGridSettings instance.
            var list = ((DataGridSettings)newSettings).ColumnSettings;
            // Each call replaces the previous proxy, so the popup then sees only the latest column
            // list.
            threadSafeWrapper = new ObservableCollectionAsyncProxy<DataGridColumnSettings>(list, list, new WpfDispatcherProvider(Dispatcher));
            // The popup receives the proxy's synced collection through Tag rather than the raw
            // settings list.
            SettingsPopup.Tag = threadSafeWrapper.SyncedCollection;
        }

        #region ITimesSalesFormView Members
        public ITickerPanelView GetTickerControl()
        {
            return TickerPanel;
        }

        public ITimeSalesControlView GetTimeSalesControlView()
        {
            return TimeSalesControl;
        }

        public ILinkerControlView GetLinkerControlView()
        {
            return LinkerControlView;
        }
        #endregion

        #region IWindowOperations
        /// <summary>
        /// The explicit interface members route to the Window's own Close method and Activated
        /// event.
        /// </summary>
        void IWindowOperations.Close()
        {
            Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            add { Activated += value; }
            remove { Activated -= value; }
        }
        #endregion
        private readonly WpfDispatcherProvider dispatcherProvider;
        private readonly TimeSalesFormViewModel viewModel;
        private ObservableCollectionAsyncProxy<DataGridColumnSettings> threadSafeWrapper;
    }
}
