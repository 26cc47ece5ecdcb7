/*
 * Makes a button inside a tree item select that item when clicked. The Click handler asks
 * WpfUiHelper.TryFindParent for a TreeViewItem above the button and sets its IsSelected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    public class SelectParentTreeViewItemOnClickButtonBehavior : Behavior<ButtonBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += ClickHandler;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
                AssociatedObject.Click -= ClickHandler;
        }

        private void ClickHandler(object sender, RoutedEventArgs e)
        {
            // When the button has no TreeViewItem above it, the lookup gives null and the click
            // changes nothing.
            var item = WpfUiHelper.TryFindParent<TreeViewItem>((DependencyObject)sender);
            if (item != null) 
                item.IsSelected = true;
        }
    }
}
