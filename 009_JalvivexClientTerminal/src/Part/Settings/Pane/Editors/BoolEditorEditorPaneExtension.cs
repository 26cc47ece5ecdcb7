/*
 * Adds a labelled BoolEditor to an editor pane, binds it to a named property of a source object,
 * applies any extra bindings and returns the pane so calls can be chained. The expression overload
 * only resolves the property name and then defers to the string overload.
 */
using System;
using System.Windows.Data;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public static class BoolEditorEditorPaneExtension
    {
        public static IEditorPane AddBoolEditor(this IEditorPane pane, string label, object obj, string propertyName, params ExtraBindingItem[] extraBindings)
        {
            var editor = new BoolEditor(label);
            editor.SetValueBinding(obj, propertyName);
            // Each extra binding is applied after the value binding, and an empty params array
            // applies none.
            foreach (var item in extraBindings)
            {
                editor.SetExtraBinding(item.Property, item.Binding);
            }
            pane.AddEditor(editor, false);
            return pane;
        }

        public static IEditorPane AddBoolEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, params ExtraBindingItem[] extraBindings)
        {
            var propertyName = ReaderBase.GetPropertyName(propertyExpression);
            return AddBoolEditor(pane, label, obj, propertyName, extraBindings);
        }
    }
}
