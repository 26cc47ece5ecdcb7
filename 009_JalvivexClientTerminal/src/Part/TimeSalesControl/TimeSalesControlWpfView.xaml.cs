/*
 * Hosts a time-and-sales data grid and links it to its view model. The constructor builds the view
 * model on this control's dispatcher and sets up a deferred applier that sends settings to both
 * the view model and the grid. On Loaded, the control starts settings forwarding and watches the
 * Visibility of ten print and quote columns. After each visibility change, it tells the view model
 * whether all columns of each group are collapsed. It also gives callers a way to run work on the
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
    /// <summary>
    /// WPF implementation of TimeSalesControl view
    /// </summary>
    public partial class TimeSalesControlWpfView : UserControl,
        ITimeSalesControlView, ISettingsAware<ITimeSalesControlSettingsFrontend>, ISettingsAware
    {
        private readonly SimpleDeferredSettingsApplier<ITimeSalesControlSettingsFrontend> settingsApplier;
        private readonly TimeSalesControlViewModel viewModel;
        /// <summary>
        /// Holds each column notifier, keeping a reference to it for as long as the view exists.
        /// </summary>
        private readonly List<PropertyChangeNotifier> notifiers = new List<PropertyChangeNotifier>();

        public TimeSalesControlWpfView()
        {
            // The view model is created before InitializeComponent, so the ViewModel property is
            // already set while the XAML loads.
            viewModel = TimeSalesControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
            Loaded += OnLoaded;
            settingsApplier = new SimpleDeferredSettingsApplier<ITimeSalesControlSettingsFrontend>(ApplySettings);
        }

        public TimeSalesControlViewModel ViewModel => viewModel;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Forwarding starts only once the control has loaded, after the grid and its columns
            // exist.
            settingsApplier.StartForwarding();
            AddColumnVisibilityChangedHandler(PrintMarket);
            AddColumnVisibilityChangedHandler(PrintPrice);
            AddColumnVisibilityChangedHandler(PrintSize);
            AddColumnVisibilityChangedHandler(PrintTime);
            AddColumnVisibilityChangedHandler(AskPrice);
            AddColumnVisibilityChangedHandler(AskSize);
            AddColumnVisibilityChangedHandler(AskTime);
            AddColumnVisibilityChangedHandler(BidPrice);
            AddColumnVisibilityChangedHandler(BidSize);
            AddColumnVisibilityChangedHandler(BidTime);
        }

        private void AddColumnVisibilityChangedHandler(DataGridColumn column)
        {
            var notifier =
                new PropertyChangeNotifier(column, DataGridColumn.VisibilityProperty);
            notifier.ValueChanged += OnColumnVisibilityChanged;
            notifiers.Add(notifier);
        }

        /// <summary>
        /// A group counts as collapsed only if every one of its columns is Collapsed; Hidden counts
        /// as shown. For example, if all four print columns are collapsed and BidPrice is visible,
        /// the call is SetFilter(true, false).
        /// </summary>
        private void OnColumnVisibilityChanged(object sender, EventArgs eventArgs)
        {
            bool printColumnsCollapsed = PrintMarket.Visibility == Visibility.Collapsed
                                         && PrintPrice.Visibility == Visibility.Collapsed
                                         && PrintSize.Visibility == Visibility.Collapsed
                                         && PrintTime.Visibility == Visibility.Collapsed;
            bool quoteColumnsCollapsed = BidPrice.Visibility == Visibility.Collapsed
                                          && BidSize.Visibility == Visibility.Collapsed
                                          && BidTime.Visibility == Visibility.Collapsed
                                          && AskPrice.Visibility == Visibility.Collapsed
                                          && AskSize.Visibility == Visibility.Collapsed
                                          && AskTime.Visibility == Visibility.Collapsed;
            viewModel.SetFilter(printColumnsCollapsed, quoteColumnsCollapsed);
        }

        /// <summary>
        /// Only newSettings is used; the view model gets all of it, and the grid gets its
        /// GridSettings part.
        /// </summary>
        private void ApplySettings(ITimeSalesControlSettingsFrontend oldSettings,
            ITimeSalesControlSettingsFrontend newSettings)
        {
            viewModel.ApplySettings(newSettings);
            TimeSalesDataGrid.ApplySettings(newSettings.GridSettings);
        }

        #region ITimeSalesControlView

        /// <summary>
        /// CheckAccess is false off the dispatcher's thread, so this is true exactly when callers
        /// must go through Invoke.
        /// </summary>
        public bool IsInvokeRequired => !CheckAccess();

        public void Invoke(Action action)
        {
            // Dispatcher.Invoke runs the action synchronously, so the caller waits until it
            // finishes on the UI thread.
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Both settings interfaces return the same applier instance.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier => settingsApplier;
        ISettingsApplier<ITimeSalesControlSettingsFrontend> ISettingsAware<ITimeSalesControlSettingsFrontend>.
            SettingsApplier
            => settingsApplier;

        #endregion
    }
}
