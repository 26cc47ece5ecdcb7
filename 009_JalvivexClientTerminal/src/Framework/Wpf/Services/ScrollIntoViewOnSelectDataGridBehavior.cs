/*
 * Keeps a DataGrid's selected item visible: each selection change with a non-null SelectedItem
 * queues a layout pass and then a ScrollIntoView for that item on the grid's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    public class ScrollIntoViewOnSelectDataGridBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += OnAssociatedObjectSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= OnAssociatedObjectSelectionChanged;
        }

        private void OnAssociatedObjectSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = (DataGrid)sender;

            var selectedItem = grid.SelectedItem;
            // Clearing the selection leaves the scroll position unchanged.
            if (selectedItem == null)
                return;

            // Running later on the dispatcher lets the selection change finish first; UpdateLayout
            // brings the layout up to date before ScrollIntoView uses it.
            grid.Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    grid.UpdateLayout();
                    grid.ScrollIntoView(selectedItem, null);
                }),
                DispatcherPriority.Normal);
        }
    }
}
