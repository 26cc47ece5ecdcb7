/*
 * A WPF window for a watch list, implementing IWatchListFormView so callers can reach its grid,
 * ticker panel and linker child views. The constructor sets up the view model and a dispatcher
 * wrapper for the window's own thread. ApplySettings pushes one settings object into the window,
 * the view model, the link selector and the grid settings popup. Ctrl+V anywhere in the window
 * pastes tickers into the grid.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;

namespace Jalvivex.ClientTerminal.Part.WatchListForm
{
    public partial class WatchListFormWpfView : SettingsAwareWpfWindow, IWatchListFormView
    {
        private readonly WpfDispatcherProvider dispatcherProvider;

        public WatchListFormViewModel ViewModel { get; private set; }

        public WatchListFormWpfView()
        {
            // Assigned before InitializeComponent, so ViewModel is already set while the markup is
            // built.
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<WatchListFormViewModel>();

            this.InitializeComponent();
            this.dispatcherProvider = new WpfDispatcherProvider(this.Dispatcher);
        }

        public void ApplySettings(WatchListFormSettings settings)
        {
            base.ApplySettings(settings.WindowSettings);
            ViewModel.ApplySettings(settings);

            this.LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
            // The category is always "WatchList"; only the persist id comes from the settings.
            this.LinkSettingsView.ViewModel.SelectedCategoryId = "WatchList";

            // Queued asynchronously on the dispatcher, so this method can return before the
            // popup's grid settings are applied.
            this.dispatcherProvider.RunOnDispatcher(
                () => this.SettingsPopup.ApplySettings(settings.DisplaySettings.GridSettings),
                Jalvivex.Common.Threading.Dispatcher.AsyncInvocationType.Asynchronous,
                5000,
                System.Windows.Threading.DispatcherPriority.Normal);
        }

        public IWatchListControlView GetWatchListControl()
        {
            return this.WatchListControlView;
        }

        public ITickerPanelView GetTickerPanelControl()
        {
            return this.TickerComboBox.TickerPanelView;
        }

        public void Attach(ILinkManager linkManager)
        {
            ViewModel.Attach(linkManager);
        }

        public ILinkerControlView GetLinkerControlView()
        {
            return this.LinkerControlView;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Handled in the tunnelling preview stage, so it runs before any focused child sees
            // the key. Setting Handled stops the child's own paste; all other keys go on to the
            // base handler.
            if (e.Key == Key.V && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                e.Handled = true;
                this.WatchListControlView.ViewModel.PasteTickers();
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        void IWindowOperations.Close()
        {
            this.Close();
        }

        /// <summary>
        /// Subscriptions through the interface are forwarded to the window's own Activated event.
        /// </summary>
        event EventHandler IWindowOperations.Activated
        {
            add { this.Activated += value; }
            remove { this.Activated -= value; }
        }
    }
}
