/*
 * Adds a labelled DateTimeEditor bound to a named property of a source object to an editor pane
 * and returns the pane. The expression overload only resolves the property name first.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public static class DateTimeEditorPaneExtension
    {
        public static IEditorPane AddDateTimeEditor(this IEditorPane pane, string label, object obj, string propertyName, bool isNullable)
        {
            var editor = new DateTimeEditor(label);
            // The nullable flag is set on the editor before its value binding is attached.
            editor.IsNullable = isNullable;
            editor.SetValueBinding(obj, propertyName);
            pane.AddEditor(editor, false);
            return pane;
        }

        public static IEditorPane AddDateTimeEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, bool isNullable)
        {
            var propertyName = ReaderBase.GetPropertyName(propertyExpression);
            return AddDateTimeEditor(pane, label, obj, propertyName, isNullable);
        }
    }
}
