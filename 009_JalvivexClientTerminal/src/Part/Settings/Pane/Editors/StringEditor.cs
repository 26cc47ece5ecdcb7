/*
 * A text box editor for string settings, with a Create factory that binds its text two-way to the
 * property of obj the expression names, and a pane extension that adds the result.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Controls;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A text box for a string setting, written back as it is typed.
    /// </summary>
    public class StringEditor : EditorItemBase
    {
        public StringEditor(string label)
            : base(label, new TextBox(), TextBox.TextProperty)
        {
        }

        public static StringEditor Create<T>(string label, object obj, Expression<Func<T>> propertyExpression)
        {
            var editor = new StringEditor(label);
            editor.SetValueBinding(obj, ReaderBase.GetPropertyName(propertyExpression));
            return editor;
        }
    }

    public static class StringEditorPaneExtension
    {
        public static IEditorPane AddStringEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, bool stretchVertically = false)
        {
            // stretchVertically defaults to false and is handed to the pane as it is.
            return pane.AddCustomEditor(StringEditor.Create(label, obj, propertyExpression), stretchVertically);
        }
    }
}
