/*
 * Keeps a WPF DataGrid's column layout and sort in step with an observable settings object, in
 * both directions. Each column must carry a Tag, which ColumnId turns into an integer key.
 * columnHash maps that key to the column, and columnSettingHash maps it to the column's settings
 * entry. Apply runs once the grid has loaded: it reconciles the stored list with the real columns
 * and then subscribes to settings changes. After that, width notifiers, the reorder override and
 * the sorting overrides write user changes back to the settings. Two flags, set through the
 * IgnoreSettingsChange and IgnoreControlChange scopes, stop a change made on one side from coming
 * back from the other, and work that touches columns is marshalled to the grid's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.Config;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using NLog;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    /// <summary>
    /// Supports only columns with a non-null Tag; most paths that read a column throw
    /// InvalidOperationException otherwise. Columns cannot be added or removed once settings are
    /// applied (ColumnAdded and ColumnRemoved throw), so the column set must be complete before
    /// Loaded.
    /// </summary>
    public class SettingsAwareWpfDataGrid : DataGrid, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps a column id to the settings entry whose PropertyChanged this grid is subscribed to.
        /// Apply and HandleSettingAddition fill it, and ClearSettingsState empties it. Adding a
        /// second entry with the same id throws, so the stored list must not hold duplicate ids.
        /// </summary>
        private readonly Dictionary<int, IDataGridColumnSettings> columnSettingHash = new Dictionary<int, IDataGridColumnSettings>();
        /// <summary>
        /// Maps a column id to the column itself. ColumnAdded fills it as columns arrive and Apply
        /// tops it up, so FindColumnById works even before any settings exist.
        /// </summary>
        private readonly Dictionary<int, DataGridColumn> columnHash = new Dictionary<int, DataGridColumn>();
        /// <summary>
        /// One notifier per column, watching WidthProperty so that resizes reach
        /// OnColumnWidthChanged.
        /// </summary>
        private readonly Dictionary<DataGridColumn, PropertyChangeNotifier> columnWidthNotifiers = new Dictionary<DataGridColumn, PropertyChangeNotifier>();
        /// <summary>
        /// Sort taken from the column marked with the InitialSort attached property. Apply uses it
        /// only when the settings name no existing column and then clears it, so it takes effect at
        /// most once.
        /// </summary>
        private Tuple<int, ListSortDirection> initialSortedColumn;
        /// <summary>
        /// The same sort, kept for the grid's whole lifetime; the Sorting handler returns to it
        /// when the user clicks a column past Descending.
        /// </summary>
        private Tuple<int, ListSortDirection> defaultSortedColumn;
        /// <summary>
        /// The settings object currently bound. It may be set before the grid has loaded, in which
        /// case Apply only stores it.
        /// </summary>
        private DataGridSettings settings;

        private bool ignoreSettingsChange; // Need to ignore setting change events in most cases to prevent infinite update loop
        private bool ignoreControlChange; // The same but for control events
        /// <summary>
        /// Set by the Loaded handler; until then Apply stores settings without touching columns.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Setting GridSettings calls ApplySettings through the change callback; assigning null
        /// throws.
        /// </summary>
        public static readonly DependencyProperty GridSettingsProperty = DependencyProperty.Register("GridSettings", typeof(IDataGridSettingsFrontend), typeof(SettingsAwareWpfDataGrid), new PropertyMetadata(null, GridSettingsPropertyChanged));
        /// <summary>
        /// Has a setter only: each non-null value makes the grid scroll that item into view, and
        /// null is ignored.
        /// </summary>
        public static readonly DependencyProperty ScrolledToRowProperty = DependencyProperty.Register("ScrolledToRow", typeof(object), typeof(SettingsAwareWpfDataGrid), new PropertyMetadata(null, OnScrolledToRowChanged));
        /// <summary>
        /// When false, every column marked IsManageble is shown as Hidden, whatever its saved
        /// visibility.
        /// </summary>
        public static readonly DependencyProperty IsManagerProperty = DependencyProperty.Register("IsManager", typeof(bool), typeof(SettingsAwareWpfDataGrid), new PropertyMetadata(false));
        /// <summary>
        /// Attached to columns as their identity. The change callback rejects any change once a
        /// non-null value exists, which keeps the ids in columnHash and the settings stable.
        /// </summary>
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(SettingsAwareWpfDataGrid), new PropertyMetadata(null, TagPropertyChangedCallback));
        /// <summary>
        /// Attached to a column so that it shows only when the grid's IsManager is true.
        /// </summary>
        public static readonly DependencyProperty IsManagebleProperty = DependencyProperty.RegisterAttached("IsManageble", typeof(bool), typeof(SettingsAwareWpfDataGrid), new PropertyMetadata(false));
        /// <summary>
        /// Attached to at most one column to give the sort used when no saved sort applies;
        /// ColumnAdded throws on a second such column.
        /// </summary>
        public static readonly DependencyProperty InitialSortProperty = DependencyProperty.RegisterAttached("InitialSort", typeof(ListSortDirection?), typeof(SettingsAwareWpfDataGrid), new PropertyMetadata(null));

        static SettingsAwareWpfDataGrid()
        {
            // Makes false the default of AutoGenerateColumns for this type, and the callback
            // throws if it is ever set to true. Generated columns would carry no Tag.
            AutoGenerateColumnsProperty.OverrideMetadata
                (typeof(SettingsAwareWpfDataGrid),
                    new FrameworkPropertyMetadata(false, OnAutoGenerateColumnsPropertyChanged));
        }

        public SettingsAwareWpfDataGrid()
        {
            // Apply does not reconcile columns before Loaded; the handler re-runs it at that
            // point.
            Loaded += SettingsAwareWpfDataGridLoaded;
            Columns.CollectionChanged += OnColumnsCollectionChanged;
            MouseUp += OnMouseUp;
            Sorting += OnSorting;

            // Removing before adding leaves exactly one notifier on each column already in the
            // collection.
            foreach (DataGridColumn column in Columns)
            {
                RemoveColumnWidthChangedHandler(column);
                AddColumnWidthChangedHandler(column);
            }
        }

        /// <summary>
        /// Throws unless the target is this grid type and the new value is a non-null
        /// IDataGridSettingsFrontend, then hands the value to ApplySettings.
        /// </summary>
        private static void GridSettingsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            SettingsAwareWpfDataGrid view = dependencyObject as SettingsAwareWpfDataGrid;
            if (!(dependencyObject is SettingsAwareWpfDataGrid))
            {
                throw new InvalidOperationException("Grid settings can be applied only to SettingsAwareWpfDataGrid");
            }

            IDataGridSettingsFrontend settings = e.NewValue as IDataGridSettingsFrontend;
            if (settings == null)
            {
                throw new InvalidOperationException("Settings can't be null");
            }

            view.ApplySettings(settings);
        }

        public object ScrolledToRow
        {
            set { SetValue(ScrolledToRowProperty, value); }
        }

        private static void OnScrolledToRowChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            object newValue = dependencyPropertyChangedEventArgs.NewValue;
            // Clearing ScrolledToRow back to null does not scroll, so the same item can be set
            // again after a reset to trigger a scroll.
            if (newValue == null)
            {
                return;
            }
            SettingsAwareWpfDataGrid dataGrid = (SettingsAwareWpfDataGrid)dependencyObject;
            dataGrid.ScrollIntoView(newValue);
        }

        public bool IsManager
        {
            get { return (bool)GetValue(IsManagerProperty); }
            set { SetValue(IsManagerProperty, value); }
        }

        public IDataGridSettingsFrontend GridSettings
        {
            get { return (IDataGridSettingsFrontend)GetValue(GridSettingsProperty); }
            set { SetValue(GridSettingsProperty, value); }
        }

        private static void OnAutoGenerateColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool && ((bool)e.NewValue))
            {
                throw new NotSupportedException("SettingsAwareWpfDataGrid doesn't support generating columns automatically");
            }
        }

        /// <summary>
        /// Runs on every change of a column's Tag and throws if there was a previous non-null
        /// value. For example, null to "Price" passes, but "Price" to "Qty" throws.
        /// </summary>
        private static void TagPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                throw new InvalidOperationException("Tag property can be set only once");
            }
        }

        /// <summary>
        /// Reads the Tag on the object's own dispatcher thread, waiting for it, and returns the
        /// value captured by the lambda; a null result means the column has no Tag.
        /// </summary>
        public static object GetTagProperty(DependencyObject dependencyObject)
        {
            object tag = null;
            // Must invoke accessor from dispatcher thread because it is non-thread-safe
            InvokeIfRequired(() =>
                {
                    tag = dependencyObject.GetValue(TagProperty);
                },
                dependencyObject.Dispatcher
            );
            return tag;
        }

        /// <summary>
        /// The column id kept in the settings: the Tag's hash, the same in every run (a string's GetHashCode changes from run to run).
        /// </summary>
        private static int ColumnId(object tag) =>
            tag is string text ? BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text)), 0) : tag.GetHashCode();

        public static void SetTagProperty(DependencyObject dependencyObject, object value)
        {
            dependencyObject.SetValue(TagProperty, value);
        }

        public static void SetIsManageble(DependencyObject element, bool value)
        {
            element.SetValue(IsManagebleProperty, value);
        }

        /// <summary>
        /// Read on columns by GetVisibility to decide whether IsManager overrides their visibility.
        /// </summary>
        public static bool GetIsManageble(DependencyObject element)
        {
            return (bool)element.GetValue(IsManagebleProperty);
        }

        public static void SetInitialSort(DependencyObject element, ListSortDirection? value)
        {
            element.SetValue(InitialSortProperty, value);
        }

        /// <summary>
        /// Read by ColumnAdded; null means the column takes no part in the initial sort.
        /// </summary>
        public static ListSortDirection? GetInitialSort(DependencyObject element)
        {
            return (ListSortDirection?)element.GetValue(InitialSortProperty);
        }

        /// <summary>
        /// Reapplies settings. If settings are not null, unsubscribe from them first.
        /// </summary>
        public void ApplySettings(IDataGridSettingsFrontend newSettings)
        {
            // This is an explicit cast, so any other IDataGridSettingsFrontend implementation
            // throws InvalidCastException. Null passes through to Apply, which throws
            // ArgumentNullException.
            DataGridSettings settings = (DataGridSettings)newSettings;

            // Apply changes columns, so it runs on the grid's dispatcher, and this call waits
            // until it has finished.
            InvokeIfRequired(() => Apply(settings));
        }

        /// <summary>
        /// True only once the grid has loaded and settings are set. Event handlers use it to ignore
        /// changes that happen before Apply has reconciled the columns.
        /// </summary>
        private bool SettingsApplied
        {
            get { return isLoaded && settings != null; }
        }

        private void Apply(DataGridSettings newSettings)
        {
            if (newSettings == null)
            {
                throw new ArgumentNullException("newSettings");
            }

            // Detaches the handlers from the previous settings and clears columnSettingHash, so
            // entries of the old object stop driving columns. This also runs when the Loaded
            // handler reapplies the same object; removing a handler that was never added has no
            // effect.
            if (settings != null)
            {
                UnsubscribeSettings();
            }

            settings = newSettings;
            // Before Loaded, only the reference is stored; SettingsAwareWpfDataGridLoaded calls
            // back here later.
            if (!isLoaded)
            {
                return;
            }

            // Registers every column not yet in columnHash; when two columns share an id, the
            // first one is kept.
            foreach (var column in Columns)
            {
                if (GetTagProperty(column) == null)
                {
                    throw new InvalidOperationException(typeof(SettingsAwareWpfDataGrid).Name + " doesn't support columns without a Tag.");
                }

                int id = ColumnId(GetTagProperty(column));
                if (!columnHash.ContainsKey(id))
                {
                    columnHash.Add(id, column);
                }
            }

            // Remove from settings invalid mappings and apply to existing ones
            IList<DataGridColumnSettings> columnSettingsList = settings.ColumnSettings;
            // Pass 1 walks the stored list in order, drops entries with no matching column and
            // pushes visibility and width into the rest. For example, a stored [A, X, B] where X
            // has no column becomes [A, B]. The index is not advanced after a removal, so B is not
            // skipped.
            int currentOrderIndex = 0;
            while (currentOrderIndex < columnSettingsList.Count)
            {
                var columnSettings = columnSettingsList[currentOrderIndex];
                var column = FindColumnById(columnSettings.Id);
                if (column == null)
                {
                    // failed to find a column for a column setting, remove the column setting
                    columnSettingsList.RemoveAt(currentOrderIndex);
                    continue;
                }
                // Width notifications are skipped while settings drive the column, so the value is
                // not written straight back into the same entry.
                using (new IgnoreControlChange(this))
                {
                    column.Visibility = GetVisibility(columnSettings, column);
                    UpdateColumnWidthFromSettings(column, columnSettings);
                }
                // Throws ArgumentException if the stored list holds the same id twice.
                columnSettingHash.Add(columnSettings.Id, columnSettings);
                currentOrderIndex++;
            }

            // Add new
            foreach (var column in new List<DataGridColumn>(Columns.OrderBy(c => c.DisplayIndex)))
            {
                if (GetTagProperty(column) == null)
                {
                    throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
                }

                int id = ColumnId(GetTagProperty(column));
                // Pass 2 appends an entry for each column that has none, in on-screen order, with
                // its current width and its visibility after the IsManageble rule. A managed
                // column seen by a non-manager is therefore saved as not visible. Continuing the
                // example, a new column C gives [A, B, C].
                if (!columnSettingHash.ContainsKey(id))
                {
                    DataGridColumnSettings newColumnSettings = new DataGridColumnSettings
                    {
                        Id = id,
                        Visible = GetVisibility(column.Visibility, column) == Visibility.Visible
                    };
                    UpdateSettingsByColumnWidth(newColumnSettings, column);
                    columnSettingHash.Add(id, newColumnSettings);
                    columnSettingsList.Add(newColumnSettings);
                }
            }

            // Change display index
            for (int i = 0; i < columnSettingsList.Count; i++)
            {
                // Pass 3 turns list position into DisplayIndex, so [A, B, C] gives A=0, B=1 and
                // C=2. Each entry is subscribed here, which covers both the old entries and the
                // ones just added.
                var columnSettings = columnSettingsList[i];
                var column = FindColumnById(columnSettings.Id);
                if (column == null)
                {
                    throw new InvalidOperationException("Didn't find column with Id = " + columnSettings.Id);
                }

                using (new IgnoreControlChange(this))
                {
                    column.DisplayIndex = i;
                }

                columnSettings.PropertyChanged += OnColumnSettingsPropertyChanged;
            }

            // Sorting
            var sortedColumn = FindColumnById(settings.SortedColumnId);
            // A saved sort whose column exists wins. Otherwise the InitialSort column is applied
            // once, and with neither the current sort is left as it is.
            if (sortedColumn != null)
            {
                SortColumn(sortedColumn, settings.SortDirection);
            }
            else if (initialSortedColumn != null)
            {
                SortColumn(initialSortedColumn.Item1, initialSortedColumn.Item2);
                initialSortedColumn = null;
            }

            // Copies header text into the entries, which by now exist for every column.
            SaveHeaders();

            // Subscribed last, so the list edits made above reach no handler of this grid.
            settings.PropertyChanged += OnSettingsPropertyChanged;
            settings.ColumnSettings.CollectionChanged += OnColumnSettingsCollectionChanged;
        }

        private void SortColumn(int columnId, ListSortDirection sortDirection)
        {
            // The id must belong to a registered column; FindColumnById returns null otherwise.
            DataGridColumn sortedColumn = FindColumnById(columnId);
            SortColumn(sortedColumn, sortDirection);
        }

        /// <summary>
        /// Shows the arrow on the given column and replaces any sort on the items with a single
        /// SortDescription on the column's SortMemberPath. Arrows on other columns are not touched
        /// here.
        /// </summary>
        private void SortColumn(DataGridColumn sortedColumn, ListSortDirection sortDirection)
        {
            sortedColumn.SortDirection = sortDirection;

            ClearSorting();
            Items.SortDescriptions.Add(new SortDescription(sortedColumn.SortMemberPath, sortDirection));
        }

        private void ClearSorting()
        {
            Items.SortDescriptions.Clear();
        }

        /// <summary>
        /// Maps the stored Visible flag to Visible or Collapsed before the IsManageble rule is
        /// applied.
        /// </summary>
        private Visibility GetVisibility(IDataGridColumnSettings currentSettings, DataGridColumn column)
        {
            Visibility visibility = currentSettings.Visible ? Visibility.Visible : Visibility.Collapsed;
            return GetVisibility(visibility, column);
        }

        /// <summary>
        /// A column marked IsManageble is Hidden whenever the grid is not a manager, whatever value
        /// was requested; otherwise the value passes through unchanged.
        /// </summary>
        private Visibility GetVisibility(Visibility visibility, DataGridColumn column)
        {
            if (GetIsManageble(column) && !IsManager)
            {
                return Visibility.Hidden;
            }

            return visibility;
        }

        private void UnsubscribeSettings()
        {
            // Needs settings to be non-null; both callers check that before calling.
            ClearSettingsState();
            settings.PropertyChanged -= OnSettingsPropertyChanged;
            settings.ColumnSettings.CollectionChanged -= OnColumnSettingsCollectionChanged;
        }
  
        private void SettingsAwareWpfDataGridLoaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
            // Settings that arrived before loading are reconciled now; the earlier call only
            // stored them.
            if (settings != null)
            {
                ApplySettings(settings);
            }
        }

        /// <summary>
        /// Does nothing if the column already has a notifier, so no column is ever watched twice.
        /// </summary>
        private void AddColumnWidthChangedHandler(DataGridColumn column)
        {
            PropertyChangeNotifier notifier;
            if (columnWidthNotifiers.TryGetValue(column, out notifier))
            {
                return;
            }

            notifier = new PropertyChangeNotifier(column, DataGridColumn.WidthProperty);
            notifier.ValueChanged += OnColumnWidthChanged;
            columnWidthNotifiers.Add(column, notifier);
        }

        /// <summary>
        /// Disposes and forgets the notifier, if there is one, so the column stops reporting width
        /// changes.
        /// </summary>
        private void RemoveColumnWidthChangedHandler(DataGridColumn column)
        {
            PropertyChangeNotifier notifier;
            if (!columnWidthNotifiers.TryGetValue(column, out notifier))
            {
                return;
            }

            notifier.Dispose();
            columnWidthNotifiers.Remove(column);
        }

        private void OnColumnWidthChanged(object sender, PropertyChangeNotifier.ValueChangedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // Skipped while settings are pushing widths into columns, and before settings are
            // applied, when no entries exist to update.
            if (ignoreControlChange || (!SettingsApplied))
            {
                return;
            }

            DataGridColumn column = (DataGridColumn)sender;
            if (GetTagProperty(column) == null)
            {
                throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
            }
            int id = ColumnId(GetTagProperty(column));

            IDataGridColumnSettings currentSettings;
            // Every column has an entry after Apply, so a missing entry means the maps and the
            // columns disagree.
            if (!columnSettingHash.TryGetValue(id, out currentSettings))
            {
                throw new InvalidOperationException("Column that has unknown id " + id + " changed width");
            }

            UpdateSettingsByColumnWidth(currentSettings, column);
        }

        private void OnColumnsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Add and Remove pass on only the first changed column. Every other action, such as
            // Move, Replace or Reset, rebuilds the settings order from DisplayIndex.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    ColumnAdded((DataGridColumn)e.NewItems[0]);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    ColumnRemoved((DataGridColumn)e.OldItems[0]);
                    break;
                default:
                    UpdateColumnSettings();
                    break;
            }
        }

        /// <summary>
        /// Allowed only before settings are applied; afterwards it throws. Otherwise it stops width
        /// tracking and drops the column's id from columnHash.
        /// </summary>
        private void ColumnRemoved(DataGridColumn column)
        {
            if (SettingsApplied)
            {
                throw new NotImplementedException("Removing columns after ApplySettings() is not supported yet.");
            }

            if (GetTagProperty(column) == null)
            {
                throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
            }
            int id = ColumnId(GetTagProperty(column));
            RemoveColumnWidthChangedHandler(column);
            columnHash.Remove(id);
        }

        /// <summary>
        /// Starts width tracking first, then registers the id; columnHash.Add throws on a second
        /// column with the same Tag id. A column with InitialSort becomes both the one-time initial
        /// sort and the lasting default sort.
        /// </summary>
        private void ColumnAdded(DataGridColumn column)
        {
            RemoveColumnWidthChangedHandler(column);
            AddColumnWidthChangedHandler(column);

            if (SettingsApplied)
            {
                throw new NotImplementedException("Adding columns after ApplySettings() is not supported yet.");
            }

            if (GetTagProperty(column) == null)
            {
                throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
            }
            int id = ColumnId(GetTagProperty(column));
            columnHash.Add(id, column);

            var sortDirection = GetInitialSort(column);
            if (sortDirection == null)
            {
                return;
            }

            if (defaultSortedColumn != null)
            {
                throw new InvalidOperationException("You can specify only a single initial sorted column");
            }

            defaultSortedColumn = new Tuple<int, ListSortDirection>(id, sortDirection.Value);
            initialSortedColumn = defaultSortedColumn;
        }

        /// <summary>
        /// Binds a settings entry that has appeared in the list to its column: it pushes width,
        /// visibility and position, then indexes and subscribes the entry. It does nothing before
        /// settings are applied, because Apply reads the whole list at that point.
        /// </summary>
        private void HandleSettingAddition(IDataGridColumnSettings currentSettings, int displayIndex)
        {
            if (!SettingsApplied)
            {
                return;
            }

            InvokeIfRequired(() =>
            {
                var column = FindColumnById(currentSettings.Id);
                if (column == null)
                {
                    throw new InvalidOperationException("Added settings for column with unknown id " + currentSettings.Id);
                }

                using (new IgnoreControlChange(this))
                {
                    UpdateColumnWidthFromSettings(column, currentSettings);
                    column.Visibility = GetVisibility(currentSettings, column);
                    column.DisplayIndex = displayIndex;
                }
                columnSettingHash.Add(currentSettings.Id, currentSettings);
                currentSettings.PropertyChanged += OnColumnSettingsPropertyChanged;
            });
        }

        /// <summary>
        /// Mirrors edits of the stored list onto columns, unless the grid itself made the edit
        /// under IgnoreSettingsChange.
        /// </summary>
        private void OnColumnSettingsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ignoreSettingsChange)
            {
                return;
            }

            bool makeAddition = false;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:

                    // Each added entry takes position NewStartingIndex + i. For example, two
                    // entries inserted at 3 become DisplayIndex 3 and 4.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        IDataGridColumnSettings columnSettings = e.NewItems[i] as IDataGridColumnSettings;
                        if (columnSettings == null)
                        {
                            throw new InvalidOperationException("Only IDataGridColumnSettings is expected in column settings, but "
                                + (e.NewItems[i] == null ? "(null)" : e.NewItems[i].GetType().Name) + " was added");
                        }

                        HandleSettingAddition(columnSettings, e.NewStartingIndex + i);
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:

                    // The new list position of a moved entry becomes its column's DisplayIndex.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        IDataGridColumnSettings columnSettings = e.NewItems[i] as IDataGridColumnSettings;
                        if (columnSettings == null)
                        {
                            throw new InvalidOperationException("Only IDataGridColumnSettings is expected in column settings, but "
                                + (e.NewItems[i] == null ? "(null)" : e.NewItems[i].GetType().Name) + " was moved");
                        }

                        DataGridColumn column = FindColumnById(columnSettings.Id);
                        if (column == null)
                        {
                            throw new InvalidOperationException("Moved settings for column with unknown id " + columnSettings.Id);
                        }

                        using (new IgnoreControlChange(this))
                        {
                            column.DisplayIndex = e.NewStartingIndex + i;
                        }
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // Removed entries are unindexed and unsubscribed; their columns stay as they
                    // are.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        IDataGridColumnSettings columnSettings = e.OldItems[i] as IDataGridColumnSettings;
                        if (columnSettings == null)
                        {
                            throw new InvalidOperationException("Only IDataGridColumnSettings is expected in column settings, but "
                                + (e.OldItems[i] == null ? "(null)" : e.OldItems[i].GetType().Name) + " was removed");
                        }

                        columnSettingHash.Remove(columnSettings.Id);
                        columnSettings.PropertyChanged -= OnColumnSettingsPropertyChanged;
                    }

                    // Set only by Replace: after the old items are removed here, the Add case
                    // binds the new items at the same index.
                    if (makeAddition)
                    {
                        goto case System.Collections.Specialized.NotifyCollectionChangedAction.Add;
                    }

                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // A replacement is handled as the removal of OldItems followed by the addition
                    // of NewItems.
                    makeAddition = true;
                    goto case System.Collections.Specialized.NotifyCollectionChangedAction.Remove;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:

                    // After a reset, all old subscriptions are dropped and every current entry is
                    // rebound, with its index giving its DisplayIndex.
                    ClearSettingsState();
                    IList<DataGridColumnSettings> columnsSettings = settings.ColumnSettings;
                    for (int i = 0; i < columnsSettings.Count; i++)
                    {
                        IDataGridColumnSettings columnSettings = columnsSettings[i];
                        HandleSettingAddition(columnSettings, i);
                    }

                    break;
            }
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ignoreSettingsChange)
            {
                return;
            }

            // Only the sort properties are mirrored; other settings properties are not handled
            // here.
            if ((e.PropertyName != "SortedColumnId") && (e.PropertyName != "SortDirection"))
            {
                return;
            }

            // An id with no column clears the item sort if some column still shows an arrow, and
            // does nothing otherwise. A known id re-sorts by that column on the dispatcher.
            DataGridColumn sortedColumn = FindColumnById(settings.SortedColumnId);
            if (sortedColumn == null)
            {
                if (!Columns.Any(col => col.SortDirection.HasValue))
                {
                    return;
                }
            }

            if (sortedColumn == null)
            {
                ClearSorting();
                return;
            }

            using (new IgnoreControlChange(this))
            {
                InvokeIfRequired(() => SortColumn(sortedColumn, settings.SortDirection));
            }
        }

        /// <summary>
        /// A change of Id throws even while changes are ignored, because the id is the key of every
        /// map. A Visible change updates visibility, and a Width or WidthUnitType change updates
        /// width; other properties are ignored.
        /// </summary>
        private void OnColumnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }

            if (e.PropertyName == "Id")
            {
                throw new InvalidOperationException("Changing column id of the setting entry is not allowed.");
            }

            if (ignoreSettingsChange)
            {
                return;
            }

            IDataGridColumnSettings currentSettings = sender as IDataGridColumnSettings;
            if (currentSettings == null)
            {
                throw new InvalidOperationException("OnColumnSettingsPropertyChanged expected the IDataGridColumnSettings but got "
                    + sender.GetType().Name);
            }

            var column = FindColumnById(currentSettings.Id);
            if (column == null)
            {
                throw new InvalidOperationException("Got notification of settings change for the column with unknown id " + currentSettings.Id);
            }

            if (e.PropertyName == Property.NameOf<bool>(() => currentSettings.Visible))
            {
                using (new IgnoreControlChange(this))
                {
                    UpdateColumnVisibilityFromSettings(column, currentSettings);
                }
            }
            else if (e.PropertyName == Property.NameOf<double>(() => currentSettings.Width) ||
                    e.PropertyName == Property.NameOf<DataGridLengthUnitType>(() => currentSettings.WidthUnitType))
            {
                using (new IgnoreControlChange(this))
                {
                    UpdateColumnWidthFromSettings(column, currentSettings);
                }
            }
        }

        /// <summary>
        /// Turns the column's Tag into its id and records that column as the sorted one.
        /// </summary>
        private void UpdateSortedColumnId(DataGridColumn column)
        {
            object tagProperty = GetTagProperty(column);
            if (tagProperty == null)
            {
                throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
            }
            int tag = ColumnId(tagProperty);
            UpdateSortedColumnId(column, tag);
        }

        /// <summary>
        /// Writes the sorted id and direction to settings only where they differ, each under
        /// IgnoreSettingsChange so OnSettingsPropertyChanged does not sort again. A column without
        /// an arrow leaves SortDirection as stored, so after a clear only the id changes.
        /// </summary>
        private void UpdateSortedColumnId(DataGridColumn column, int sortedColumnId)
        {
            if (settings.SortedColumnId == sortedColumnId && column.SortDirection == settings.SortDirection)
            {
                return;
            }

            if (settings.SortedColumnId != sortedColumnId)
            {
                using (new IgnoreSettingsChange(this))
                {
                    settings.SortedColumnId = sortedColumnId;
                }
            }

            if (column.SortDirection.HasValue)
            {
                if (settings.SortDirection != column.SortDirection)
                {
                    using (new IgnoreSettingsChange(this))
                    {
                        settings.SortDirection = column.SortDirection.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the stored list in on-screen order, reusing the existing entries. For example,
        /// columns A, B and C at DisplayIndex 2, 0 and 1 give [B, C, A]. Every column must already
        /// have an entry.
        /// </summary>
        private void UpdateColumnSettingsOrder()
        {
            List<DataGridColumn> sortedColumns = new List<DataGridColumn>(Columns.OrderBy(c => c.DisplayIndex));

            IList<DataGridColumnSettings> columnSettingsList = settings.ColumnSettings;
            columnSettingsList.Clear();
            foreach (var column in sortedColumns)
            {
                if (GetTagProperty(column) == null)
                {
                    throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
                }

                var id = ColumnId(GetTagProperty(column));
                IDataGridColumnSettings currentColumnSettings;
                if (!columnSettingHash.TryGetValue(id, out currentColumnSettings))
                {
                    throw new InvalidOperationException("Column that has unknown id " + id + " changed displayIndex");
                }
                columnSettingsList.Add((DataGridColumnSettings)currentColumnSettings);
            }
        }

        /// <summary>
        /// Unsubscribes every indexed entry before emptying the index, so entries dropped from the
        /// map no longer move columns.
        /// </summary>
        private void ClearSettingsState()
        {
            foreach (var currentSettings in columnSettingHash)
            {
                currentSettings.Value.PropertyChanged -= OnColumnSettingsPropertyChanged;
            }

            columnSettingHash.Clear();
        }

        /// <summary>
        /// Copies each column's header into its entry as text; a null header leaves the stored
        /// header unchanged.
        /// </summary>
        private void SaveHeaders()
        {
            if (settings == null)
            {
                return;
            }

            // Update current settings
            foreach (var column in Columns)
            {
                if (GetTagProperty(column) == null)
                {
                    throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
                }

                int id = ColumnId(GetTagProperty(column));
                IDataGridColumnSettings currentSettings;
                if (!columnSettingHash.TryGetValue(id, out currentSettings))
                {
                    throw new InvalidOperationException("Column that has unknown id " + id + " changed width");
                }

                if (column.Header != null)
                {
                    currentSettings.Header = column.Header.ToString();
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing, and each caller decides whether that
        /// is an error.
        /// </summary>
        private DataGridColumn FindColumnById(int columnId)
        {
            DataGridColumn result;
            if (!columnHash.TryGetValue(columnId, out result))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Does the same rebuild as UpdateColumnSettingsOrder, after column collection changes
        /// other than Add and Remove, and is skipped until settings are applied.
        /// </summary>
        private void UpdateColumnSettings()
        {
            var sortedColumns = new List<DataGridColumn>(Columns.OrderBy(c => c.DisplayIndex));

            if (!SettingsApplied)
            {
                return;
            }

            IList<DataGridColumnSettings> columnSettingsList = settings.ColumnSettings;
            columnSettingsList.Clear();

            foreach (var column in sortedColumns)
            {
                if (GetTagProperty(column) == null)
                {
                    throw new InvalidOperationException("SettingsAwareWpfDataGrid doesn't support columns without a Tag.");
                }

                int id = ColumnId(GetTagProperty(column));
                IDataGridColumnSettings currentColumnSettings;
                if (!columnSettingHash.TryGetValue(id, out currentColumnSettings))
                {
                    throw new InvalidOperationException("Column that has unknown id " + id + " changed displayIndex");
                }

                columnSettingsList.Add((DataGridColumnSettings)currentColumnSettings);
            }
        }

        /// <summary>
        /// Visibility counterpart of UpdateColumnWidthFromSettings, with the same guards and the
        /// same dispatcher use.
        /// </summary>
        private void UpdateColumnVisibilityFromSettings(DataGridColumn column, IDataGridColumnSettings columnSettings)
        {
            if (ignoreSettingsChange || (!SettingsApplied))
            {
                return;
            }

            InvokeIfRequired(() =>
            {
                column.Visibility = GetVisibility(columnSettings, column);
            });
        }

        private void UpdateColumnWidthFromSettings(DataGridColumn column, IDataGridColumnSettings columnSettings)
        {
            if (ignoreSettingsChange || (!SettingsApplied))
            {
                return;
            }

            InvokeIfRequired(() =>
            {
                // Writes only when the value differs by more than 0.0001 or the unit differs. A
                // stored 150 Star against a 150 Pixel column still reassigns, but 150.00005 Pixel
                // against 150 Pixel does not.
                if (Math.Abs(column.Width.Value - columnSettings.Width) > 0.0001 || column.Width.UnitType != columnSettings.WidthUnitType)
                {
                    var newValue = new DataGridLength(columnSettings.Width, columnSettings.WidthUnitType);
                    column.Width = newValue;
                }
            });
        }

        /// <summary>
        /// Copies the width back under IgnoreSettingsChange, so OnColumnSettingsPropertyChanged
        /// does not push it into the column again. The unit is always assigned, but the value only
        /// if it moved by more than 0.001; for example, 120.0004 over a stored 120 is not written.
        /// </summary>
        private void UpdateSettingsByColumnWidth(IDataGridColumnSettings columnSettings, DataGridColumn column)
        {
            // Save column widths in pixels and units of width
            using (new IgnoreSettingsChange(this))
            {
                columnSettings.WidthUnitType = column.Width.UnitType;
            }

            double newWidth = column.Width.Value;
            if (Math.Abs(columnSettings.Width - newWidth) > 0.001)
            {
                using (new IgnoreSettingsChange(this))
                {
                    columnSettings.Width = newWidth;
                }
            }
        }

        /// <summary>
        /// Uses the grid's own dispatcher.
        /// </summary>
        private void InvokeIfRequired(Action action)
        {
            InvokeIfRequired(action, Dispatcher);
        }

        /// <summary>
        /// Runs inline on the dispatcher thread; from any other thread it waits in
        /// Dispatcher.Invoke with a ten-second timeout, so callers can read results captured by the
        /// action.
        /// </summary>
        private static void InvokeIfRequired(Action action, Dispatcher dispatcher)
        {
            if (dispatcher.CheckAccess())
            {
                action.Invoke();
            }
            else
            {
                dispatcher.Invoke(action, TimeSpan.FromSeconds(10));
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the clicked element. A click that lands on no cell or
            // row, such as empty space or a header, clears the selection.
            var hit = e.OriginalSource as DependencyObject;
            while (hit != null && !(hit is DataGridCell || hit is DataGridRow))
            {
                hit = VisualTreeHelper.GetParent(hit);
            }

            if (hit == null)
            {
                SelectedItem = null;
            }
        }

        protected override void OnSorting(DataGridSortingEventArgs e)
        {
            // base.OnSorting raises the Sorting event, which the handler below can mark as
            // handled (it then saves the sort it chose itself), and then applies the default sort.
            // Afterwards column.SortDirection holds the final state that is saved.
            base.OnSorting(e);

            // A user sort is saved only when the Sorting handler left it unhandled, no
            // settings-driven change is in progress and settings are applied. The nested scopes
            // inside UpdateSortedColumnId keep the flag on until this one ends.
            if ((ignoreControlChange) || (!SettingsApplied) || e.Handled)
            {
                return;
            }

            using (new IgnoreSettingsChange(this))
            {
                UpdateSortedColumnId(e.Column);
            }
        }

        /// <summary>
        /// Turns the default click cycle into Ascending, Descending and then back. A click on a
        /// Descending column clears its arrow, then either restores the InitialSort default or
        /// removes all sorting, and saves that result. It marks the event handled, so
        /// base.OnSorting does not flip the column to Ascending.
        /// </summary>
        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            DataGridColumn column = e.Column;
            if (column.SortDirection.HasValue)
            {
                if (column.SortDirection.Value == ListSortDirection.Descending)
                {
                    column.SortDirection = null;
                    if (defaultSortedColumn != null)
                    {
                        SortColumn(defaultSortedColumn.Item1, defaultSortedColumn.Item2);
                        using (new IgnoreSettingsChange(this))
                        {
                            UpdateSortedColumnId(FindColumnById(defaultSortedColumn.Item1));
                        }
                    }
                    else
                    {
                        ClearSorting();

                        using (new IgnoreSettingsChange(this))
                        {
                            // Stores int.MinValue as the sorted id when nothing is sorted.
                            UpdateSortedColumnId(e.Column, int.MinValue);
                        }
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// A column reorder outside a settings-driven change is written back as a rebuilt settings
        /// list, under IgnoreSettingsChange so the resulting list events do not move columns again.
        /// </summary>
        protected override void OnColumnReordered(DataGridColumnEventArgs e)
        {
            base.OnColumnReordered(e);
            if ((ignoreControlChange) || (!SettingsApplied))
            {
                return;
            }

            using (new IgnoreSettingsChange(this))
            {
                UpdateColumnSettingsOrder();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // When row details can show, a change of SelectedItem moves CurrentItem only if one of
            // them is null: the first selection sets it, and a cleared selection clears it.
            if (RowDetailsVisibilityMode != DataGridRowDetailsVisibilityMode.Collapsed && e.Property.Name == "SelectedItem")
            {
                if (CurrentItem == null || this.SelectedItem == null)
                {
                    CurrentItem = this.SelectedItem;
                }
            }
        }

        /// <summary>
        /// Does nothing unless settings were applied; otherwise it detaches from the settings and
        /// disposes every width notifier.
        /// </summary>
        public void Dispose()
        {
            if (!SettingsApplied)
            {
                return;
            }

            UnsubscribeSettings();
            foreach (var notifier in columnWidthNotifiers.Values)
            {
                notifier.Dispose();
            }
        }

        /// <summary>
        /// Scope that sets ignoreSettingsChange and, on Dispose, restores the previous value rather
        /// than false. Nested scopes therefore keep the flag on until the outer one ends; for
        /// example, OnSorting wraps UpdateSortedColumnId, which opens its own.
        /// </summary>
        private class IgnoreSettingsChange : IDisposable
        {
            private readonly SettingsAwareWpfDataGrid view;
            private readonly bool previousValue;

            public IgnoreSettingsChange(SettingsAwareWpfDataGrid view)
            {
                this.view = view;
                this.previousValue = view.ignoreSettingsChange;
                view.ignoreSettingsChange = true;
            }

            public void Dispose()
            {
                view.ignoreSettingsChange = this.previousValue;
            }
        }

        /// <summary>
        /// The same restore-previous scope for ignoreControlChange. It is used whenever settings
        /// change columns, so width notifications and the reorder and sort overrides do not write
        /// back.
        /// </summary>
        private class IgnoreControlChange : IDisposable
        {
            private readonly bool previousValue;
            private readonly SettingsAwareWpfDataGrid view;
            
            public IgnoreControlChange(SettingsAwareWpfDataGrid view)
            {
                this.view = view;
                this.previousValue = view.ignoreControlChange;
                view.ignoreControlChange = true;
            }

            public void Dispose()
            {
                this.view.ignoreControlChange = this.previousValue;
            }
        }
    }
}
