/*
 * Editor item whose value can be bound either by a source object and property name or by a ready
 * BindingBase. Extra bindings can target other dependency properties.
 */
using System.Windows;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane {
  public interface IBindableEditorItem : IEditorItem {
    void SetValueBinding(object obj, string propertyName);
    void SetValueBinding(BindingBase binding);
    void SetExtraBinding(DependencyProperty property, BindingBase binding);
  }
}
