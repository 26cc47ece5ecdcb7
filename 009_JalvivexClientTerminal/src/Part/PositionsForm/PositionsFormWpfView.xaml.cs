/*
 * Provides the positions window, which holds an all-positions table and an open-positions table, a
 * totals row for each, a cover-positions panel, a linker control and link settings. Through
 * IPositionsFormView, callers receive each child control from a getter instead of reaching into
 * the XAML. ApplySettings sends the settings to three places in turn: window settings to the base
 * window, the full settings to the view model, and the persist id to the link-settings view.
 * IWindowOperations is implemented explicitly and routes to the window's own Close and Activated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientTerminal.Part.LinkSettings;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.TotalPositionRowControl;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public partial class PositionsFormWpfView : SettingsAwareWpfWindow, IPositionsFormView
    {
        public PositionsFormWpfView()
        {
            // The view model is set before InitializeComponent, so it exists while the XAML
            // content is built.
            ViewModel = PositionsFormViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public PositionsFormViewModel ViewModel { get; private set; }

        public ILinkerControlView GetLinkerControlView()
        {
            return LinkerControlView;
        }

        public void ApplySettings(PositionsFormSettings settings)
        {
            base.ApplySettings(settings.WindowSettings);

            ViewModel.ApplySettings(settings);
            LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
            // The category is always "AllPositions", whatever the settings hold. Only the persist
            // id comes from the settings.
            LinkSettingsView.ViewModel.SelectedCategoryId = "AllPositions";
        }

        public ICoverPositionsPanelView GetCoverPositionsView()
        {
            return CoverPositionsPanel;
        }

        public IPositionsControlView GetAllPositionsControlView()
        {
            return AllPositionsTableControl;
        }

        public IPositionsControlView GetOpenPositionsControlView()
        {
            return OpenPositionsTableControl;
        }

        public ITotalPositionRowControlView GetAllTotalsRowControlView()
        {
            return AllPositionsTotalsRowControl;
        }

        public ITotalPositionRowControlView GetOpenTotalsRowControlView()
        {
            return OpenPositionsTotalsRowControl;
        }

        #region IWindowOperations members

        /// <summary>
        /// This is an explicit implementation, because the base Window already has Close(). The
        /// call goes to Window.Close.
        /// </summary>
        void IWindowOperations.Close()
        {
            Close();
        }

        /// <summary>
        /// Handlers are added to and removed from the Window's own Activated event directly, so the
        /// window raises them with itself as sender.
        /// </summary>
        event EventHandler IWindowOperations.Activated
        {
            add
            {
                Activated += value;
            }

            remove
            {
                Activated -= value;
            }
        }
        #endregion
    }
}
