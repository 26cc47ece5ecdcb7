/*
 * Builds in code one row of an event list. A CustomEditorControl is bound two-way to the
 * DataContext's Event, with a Remove button docked to the right.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    /// <summary>
    /// Edits one event of a binding (its DataContext, an EventItemViewModel) with the editor its type names, and removes it.
    /// </summary>
    public class EventItemEditor : UserControl, IDisposable
    {
        private readonly CustomEditorControl editor = new CustomEditorControl();

        public EventItemEditor()
        {
            var removeButton = new Button { Content = Strings.T("Remove"), Margin = new System.Windows.Thickness(4, 0, 0, 0) };
            // The tolerant cast makes the click do nothing when the DataContext is not an
            // EventItemViewModel.
            removeButton.Click += (sender, e) => (DataContext as EventItemViewModel)?.Remove();
            // Two-way, so an edited value goes back through EventItemViewModel.Event, which
            // replaces the item in the binding's list.
            editor.SetBinding(CustomEditorControl.EditedValueProperty, new Binding(nameof(EventItemViewModel.Event)) { Mode = BindingMode.TwoWay });

            var panel = new DockPanel();
            DockPanel.SetDock(removeButton, Dock.Right);
            panel.Children.Add(removeButton);
            // Added last, the editor fills the space the DockPanel leaves beside the button.
            panel.Children.Add(editor);
            Content = panel;
        }

        public void Dispose()
        {
            // Only the editor needs disposing; the button's handler dies with the control.
            editor.Dispose();
        }
    }
}
