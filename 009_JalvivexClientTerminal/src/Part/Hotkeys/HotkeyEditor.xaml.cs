/*
 * A WPF editor control for hotkey command bindings, shown in a DataGrid whose sorting the control
 * handles itself. The constructor builds a proxied view model and finds the column whose
 * SortMemberPath is "~Description", which becomes the first sort column. Sorting sets a
 * CommandBindingViewModelComparer as the CustomSort of the grid's default collection view. The
 * sort is applied again whenever ItemsSource changes. When a row's property that the current sort
 * column depends on changes, that row is edited and committed so the view can place it again.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.ClientTerminal.Part.Settings.Pane;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    public partial class HotkeyEditor : UserControl, IEditorItem, IDisposable
    {
        private readonly HotkeyEditorViewModel data;
        private readonly PropertyChangeNotifier itemsSourceNotifier;
        /// <summary>
        /// Stays -1 only if no "~Description" column exists, and in that case the constructor
        /// throws.
        /// </summary>
        private readonly int descriptionColumnIndex = -1;
        /// <summary>
        /// Index of the column last sorted by SortCommandTable; set to the description column
        /// before any sort runs.
        /// </summary>
        private int sortColumnIndex = -1;

        public HotkeyEditor(IHotkeyManager manager, HotkeyManagerSettings settings, IHotkeyConflictService conflictService)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");

            if (settings == null)
                throw new ArgumentNullException("settings");

            // Converts the system warning and information icons into WPF images, which are handed
            // to the view model.
            ImageSource errorImage = Imaging.CreateBitmapSourceFromHIcon(
                SystemIcons.Warning.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            ImageSource helpImage = Imaging.CreateBitmapSourceFromHIcon(
                SystemIcons.Information.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            data = AutoNotifyPropertyChangedProxyCreator.Instance.Create<HotkeyEditorViewModel>(manager, settings, conflictService, errorImage, helpImage, this);
            data.SelectedCategoryBindingModelPropertyChanged += OnDataSelectedCategoryBindingModelPropertyChanged;

            InitializeComponent();
            
            // Takes the first column whose SortMemberPath is exactly "~Description".
            for (int i = 0; i < CommandTable.Columns.Count; i++)
            {
                if (CommandTable.Columns[i].SortMemberPath == "~Description")
                {
                    descriptionColumnIndex = i;
                    break;
                }
            }

            if (descriptionColumnIndex == -1)
                throw new InvalidOperationException("Can't find column with SortMemberPath = `~Description` in commands DataGrid.");

            sortColumnIndex = descriptionColumnIndex;

            // Watches the grid's ItemsSource dependency property so that a new source gets sorted
            // again.
            itemsSourceNotifier = new PropertyChangeNotifier(CommandTable, ItemsControl.ItemsSourceProperty);
            itemsSourceNotifier.ValueChanged += OnCommandTableItemsSourceChanged;

            data.BindingGrid = CommandTable;
            // Gives both drop-downs this control's name scope, so that names declared in this
            // control can be resolved inside them.
            NameScope.SetNameScope(AddShortcutButton.DropDown, NameScope.GetNameScope(this));
            NameScope.SetNameScope(AddCommandBindingButton.DropDown, NameScope.GetNameScope(this));

            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        void OnDataSelectedCategoryBindingModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            // Quick filter on length and first character before the exact comparisons below.
            // "Enabled" has 7 letters and "Events" has 6, both starting with 'E'; "Description"
            // has 11 starting with 'D'; names starting with '~' belong to shortcut columns.
            bool isEnabledOrEvents = (propertyName.Length == 7 || propertyName.Length == 6) && propertyName[0] == 'E';
            bool isDescription = propertyName.Length == 11 && propertyName[0] == 'D';
            bool isShortcut = propertyName.Length > 1 && propertyName[0] == '~';

            if (!isEnabledOrEvents && !isDescription && !isShortcut)
                return;

            // Column 0 sorts by Enabled, 1 by Events, 2 by Description, and higher columns by '~'
            // names. For example, if the grid is sorted by column 1, an "Events" change refreshes
            // the row but a "Description" change does not.
            if (sortColumnIndex == 0 && e.PropertyName == "Enabled"
                                     || sortColumnIndex == 1 && e.PropertyName == "Events"
                                                             || sortColumnIndex == 2 && e.PropertyName == "Description"
                                                                                     || sortColumnIndex > 2 && e.PropertyName[0] == '~')
            {
                IEditableCollectionView items = CommandTable.Items;
                
                // Editing and committing the sender lets the ListCollectionView find the item's
                // position again under CustomSort.
                items.EditItem(sender);
                items.CommitEdit();
            }
        }

        private void OnCommandTableItemsSourceChanged(object sender, EventArgs eventArgs)
        {
            // Any column after the description column falls back to it; with description at 2 and
            // sortColumnIndex 5, column 2 is sorted. SortCommandTable flips the direction, so each
            // new source also reverses the order.
            SortCommandTable(CommandTable.Columns[sortColumnIndex <= descriptionColumnIndex ? sortColumnIndex : descriptionColumnIndex]);
        }

        public HotkeyEditorViewModel ViewModel
        {
            get { return data; }
        }

        /// <summary>
        /// Releases the child editors first, then the ItemsSource notifier, then the view model.
        /// </summary>
        public virtual void Dispose()
        {
            AddNewEventCommand.Dispose();
            ParametersEditor.Dispose();
            
            foreach (EventItemEditor eventItemEditor in this.FindVisualChildren<EventItemEditor>())
                eventItemEditor.Dispose();
                
            itemsSourceNotifier.Dispose();
            data.Dispose();
        }

        public Control EditorControl
        {
            get { return this; }
        }

        private void SortCommandTable(DataGridColumn column)
        {
            sortColumnIndex = CommandTable.Columns.IndexOf(column);
            // Flips the direction: ascending becomes descending, and both descending and no
            // direction become ascending.
            ListSortDirection direction = column.SortDirection == ListSortDirection.Ascending
                                              ? ListSortDirection.Descending
                                              : ListSortDirection.Ascending;

            column.SortDirection = direction;

            var comparer = new CommandBindingViewModelComparer(
                column.SortMemberPath,
                direction);

            // Casts the default view to ListCollectionView, which has the CustomSort property.
            ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(CommandTable.ItemsSource);
            view.CustomSort = comparer;
        }

        private void CommandTableSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the DataGrid's built-in sort, so only the custom
            // comparer orders the rows.
            e.Handled = true;
            SortCommandTable(e.Column);
        }
    }
}
