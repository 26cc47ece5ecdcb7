/*
 * Extends Button so that, after the usual click handling, its ContextMenu opens below the button
 * and binds to the button's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
    /// <summary>
    /// A button that opens its DropDown menu under itself when clicked.
    /// </summary>
    public class DropDownButton : Button
    {
        public static readonly DependencyProperty DropDownProperty = DependencyProperty.Register(
            nameof(DropDown), typeof(ContextMenu), typeof(DropDownButton), new PropertyMetadata(null));

        public ContextMenu DropDown
        {
            get => (ContextMenu)GetValue(DropDownProperty);
            set => SetValue(DropDownProperty, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (DropDown == null)
                return;

            // Set on every click, so placement values given to the menu in markup are overwritten.
            DropDown.PlacementTarget = this;
            DropDown.Placement = PlacementMode.Bottom;
            // A context menu is not in the button's visual tree, so it gets the data context
            // explicitly for its bindings to resolve.
            DropDown.DataContext = DataContext;
            DropDown.IsOpen = true;
        }
    }
}
