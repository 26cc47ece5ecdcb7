/*
 * Shows a grid of the close/minimize manager's windows through an auto-notifying view model. It
 * copies incoming settings into the window geometry, the view model's refresh delay and the grid
 * sort. When the user re-sorts the grid, the new column and direction are written into the
 * settings object that was last applied. ApplySettings moves itself onto the window's thread.
 * HandleViewDestroyed unhooks the grid event and disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.WindowDispatcher.Control;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher
{
    /// <summary>
    /// Lists the windows of the close/minimize manager; the sort and the refresh delay come from settings and the sort goes back to them.
    /// </summary>
    public partial class WindowDispatcherFormView : SettingsAwareWpfWindow, IWindowDispatcherFormView
    {
        private WindowDispatcherFormSettings settings;

        public WindowDispatcherFormView(ICloseMinimizeManager closeMinimizeManager)
        {
            // The proxy is bound to this window's Dispatcher, and it receives the manager before
            // InitializeComponent runs.
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<WindowDispatcherViewModel>(Dispatcher);
            ViewModel.CloseMinimizeManager = closeMinimizeManager;
            InitializeComponent();
            WindowGrid.SortFinished += OnWindowGridSortFinished;
        }

        public WindowDispatcherViewModel ViewModel { get; private set; }

        public void ApplySettings(WindowDispatcherFormSettings newSettings)
        {
            // A call from another thread is queued to this window's thread and returns at once, so
            // the settings are applied asynchronously.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<WindowDispatcherFormSettings>(ApplySettings), newSettings);
                return;
            }
            // This reference is kept so that OnWindowGridSortFinished has a settings object to
            // write into.
            settings = newSettings;
            ApplySettings(newSettings.WindowSettings);
            ViewModel.CpuRefreshDelay = newSettings.CpuRefreshDelay;
            // Columns are chosen by position: Cpu selects column 1, and any other value selects
            // column 0.
            var column = WindowGrid.Columns[newSettings.SortColumn == WindowDispatcherColumn.Cpu ? 1 : 0];
            column.SortDirection = newSettings.SortDirection;
            var view = CollectionViewSource.GetDefaultView(WindowGrid.ItemsSource);
            // The default view is null while the grid has no items source; in that case only the
            // column header shows the direction.
            view?.SortDescriptions.Clear();
            view?.SortDescriptions.Add(new SortDescription(column.SortMemberPath, newSettings.SortDirection));
        }

        private void OnWindowGridSortFinished(object sender, System.EventArgs e)
        {
            // Nothing is saved until ApplySettings has stored a settings object, or while no
            // column carries a sort direction.
            var column = WindowGrid.Columns.FirstOrDefault(c => c.SortDirection != null);
            if (settings == null || column == null)
                return;

            // Index 1 maps back to Cpu and any other index to Caption, the reverse of the mapping
            // in ApplySettings.
            settings.SortColumn = WindowGrid.Columns.IndexOf(column) == 1 ? WindowDispatcherColumn.Cpu : WindowDispatcherColumn.Caption;
            settings.SortDirection = column.SortDirection.Value;
        }

        public void HandleViewDestroyed()
        {
            WindowGrid.SortFinished -= OnWindowGridSortFinished;
            ViewModel.Dispose();
        }
    }
}
