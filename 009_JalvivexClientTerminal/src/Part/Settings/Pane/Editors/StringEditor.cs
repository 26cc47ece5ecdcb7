using System;
using System.Linq.Expressions;
using System.Windows.Controls;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A text box beside its label.
    /// </summary>
    public class StringEditor : EditorItemBase
    {
        public StringEditor(string label)
            : base(label, new TextBox(), TextBox.TextProperty)
        {
        }
    }

    public static class StringEditorEditorPaneExtension
    {
        public static IEditorPane AddStringEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression)
        {
            var editor = new StringEditor(label);
            editor.SetValueBinding(obj, ReaderBase.GetPropertyName(propertyExpression));
            pane.AddEditor(editor, false);
            return pane;
        }
    }
}
