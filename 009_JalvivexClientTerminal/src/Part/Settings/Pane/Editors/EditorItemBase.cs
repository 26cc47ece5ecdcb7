using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A settings editor: a label beside the control that edits the value. The value binding goes
    /// to the value property of the control, or of the editor itself when valueOnEditor (through
    /// ValueConverter when there is one); extra bindings go to the editor.
    /// </summary>
    public abstract class EditorItemBase : UserControl, IBindableEditorItem
    {
        private readonly DependencyObject valueTarget;
        private readonly DependencyProperty valueProperty;

        protected EditorItemBase(string label, FrameworkElement control, DependencyProperty valueProperty, bool valueOnEditor = false)
        {
            valueTarget = valueOnEditor ? this : (DependencyObject)control;
            this.valueProperty = valueProperty;
            var panel = new DockPanel();
            if (label != null)
            {
                var text = new TextBlock { Text = label, MinWidth = 120, Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
                DockPanel.SetDock(text, Dock.Left);
                panel.Children.Add(text);
            }
            panel.Children.Add(control);
            Content = panel;
        }

        protected virtual IValueConverter ValueConverter
        {
            get { return null; }
        }

        public Control EditorControl
        {
            get { return this; }
        }

        public void SetValueBinding(object obj, string propertyName)
        {
            SetValueBinding(new Binding(propertyName)
            {
                Source = obj, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = ValueConverter
            });
        }

        public void SetValueBinding(BindingBase binding)
        {
            BindingOperations.SetBinding(valueTarget, valueProperty, binding);
        }

        public void SetExtraBinding(DependencyProperty property, BindingBase binding)
        {
            BindingOperations.SetBinding(this, property, binding);
        }

        public virtual void Dispose()
        {
            BindingOperations.ClearAllBindings(valueTarget);
            BindingOperations.ClearAllBindings(this);
        }
    }
}
