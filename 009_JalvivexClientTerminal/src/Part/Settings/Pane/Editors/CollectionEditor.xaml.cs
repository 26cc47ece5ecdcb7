/*
 * Hosts a data grid that edits a collection. The grid is fed either by a binding to a named
 * property or by an async proxy wrapped around a BindingList or a settings list. A HasValue check
 * box is bound only for settings lists and is collapsed for plain lists. Column generation hides
 * properties marked not browsable and takes headers from display names. Dispose clears the check
 * box bindings and detaches the grid's items source.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.BindingHelpers;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public partial class CollectionEditor : UserControl, IEditorItem, IDisposable
    {
        public CollectionEditor() : base()
        {
            InitializeComponent();
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.CanUserAddRows = true;
            grid.CanUserDeleteRows = true;
            grid.CanUserReorderColumns = false;
            grid.CanUserResizeColumns = true;
            grid.CanUserResizeRows = false;
            grid.CanUserSortColumns = true;
        }

        public void SetItemsBinding(object obj, string propertyName)
        {
            // The binding uses the property name as its path and obj as its source, so the grid
            // reads the collection through the binding rather than from a one-time value.
            var binding = new Binding(propertyName);
            binding.Source = obj;
            grid.SetBinding(DataGrid.ItemsSourceProperty, binding);
        }

        public void SelectCollection<T>(BindingList<T> collection)
        {
            // The grid gets a proxy tied to this control's Dispatcher instead of the list itself.
            // A plain BindingList has no HasValue, so the check box is collapsed.
            var proxy = new AsyncBindingListProxy<T>(this.Dispatcher, collection);
            grid.ItemsSource = proxy;
            hasValue.Visibility = Visibility.Collapsed;
        }

        public void SelectCollection<T>(ISettingsBindingList<T> collection) where T : class, ISettingsBindingListMember
        {
            var proxy = new AsyncSettingsBindingListProxy<T>(this.Dispatcher, collection);
            grid.ItemsSource = proxy;
            // HasValue on the settings list drives the check box through a binding that the async
            // helper builds for this control.
            var binding = AsyncWpfBindingHelper.GetBinding(this, collection, "HasValue");
            hasValue.SetBinding(CheckBox.IsCheckedProperty, binding);
        }

        void GridAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The header starts as the raw property name and is replaced below only by a non-empty
            // display name.
            e.Column.Header = e.PropertyName;

            var propertyDescriptor = e.PropertyDescriptor as PropertyDescriptor;
            if (propertyDescriptor == null)
            {
                // When the descriptor is not a PropertyDescriptor, a reflected PropertyInfo is
                // read for inherited attributes instead, and any other kind keeps the default
                // column.
                var propertyInfo = e.PropertyDescriptor as System.Reflection.PropertyInfo;
                if (propertyInfo == null)
                {
                    return;
                }
                foreach (var attr in propertyInfo.GetCustomAttributes(typeof(BrowsableAttribute), true))
                {
                    var browsable = attr as BrowsableAttribute;
                    if (browsable != null && !browsable.Browsable)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // Every non-empty DisplayName is applied in turn, so the last one returned wins.
                foreach (var attr in propertyInfo.GetCustomAttributes(typeof(DisplayNameAttribute), true))
                {
                    var displayName = attr as DisplayNameAttribute;
                    if (displayName != null && !string.IsNullOrEmpty(displayName.DisplayName))
                    {
                        e.Column.Header = displayName.DisplayName;
                    }
                }
                return;
            }

            // The PropertyDescriptor path follows the same rules. Browsable(false) cancels the
            // column, so a hidden Id property yields no column at all.
            var browsableProp = propertyDescriptor.Attributes[typeof(BrowsableAttribute)] as BrowsableAttribute;
            if (browsableProp != null && !browsableProp.Browsable)
            {
                e.Cancel = true;
                return;
            }
            var displayNameProp = propertyDescriptor.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
            if (displayNameProp != null && !string.IsNullOrEmpty(displayNameProp.DisplayName))
            {
                e.Column.Header = displayNameProp.DisplayName;
            }
        }

        public void Dispose()
        {
            BindingOperations.ClearAllBindings(hasValue);
            grid.ItemsSource = null;
        }

        public Control EditorControl
        {
            get { return this; }
        }
    }
}
