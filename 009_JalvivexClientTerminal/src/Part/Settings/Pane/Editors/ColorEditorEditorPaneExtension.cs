/*
 * Adds a colour editor to an editor pane, bound to a named property of a given object, and returns
 * the pane so calls can be chained; the expression overload reduces to the string overload.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public static class ColorEditorEditorPaneExtension
    {
        public static IEditorPane AddColorEditor(this IEditorPane pane, string label, object obj, string propertyName, bool usingAlphaChannel)
        {
            var editor = new ColorEditor(label, usingAlphaChannel);
            // The property is bound by its string name, so a misspelled name is not caught when
            // compiling.
            editor.SetValueBinding(obj, propertyName);

            pane.AddEditor(editor, false);

            return pane;
        }

        /// <summary>
        /// Here usingAlphaChannel defaults to false; the string overload requires it.
        /// </summary>
        public static IEditorPane AddColorEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, bool usingAlphaChannel = false)
        {
            // The expression is turned into the property-name string that the overload above binds
            // to.
            string propertyName = ReaderBase.GetPropertyName(propertyExpression);

            return AddColorEditor(pane, label, obj, propertyName, usingAlphaChannel);
        }
    }
}
