using System;
using System.Linq.Expressions;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public static class IntegerUpDownEditorPaneExtension
    {
        /// <summary>
        /// Adds an IntegerUpDownEditor bound to the property the expression names.
        /// </summary>
        public static IEditorPane AddIntegerUpDownEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, int minimum, int maximum, int increment)
        {
            return pane.AddCustomEditor(IntegerUpDownEditor.Create(label, obj, propertyExpression, minimum, maximum, increment), false);
        }
    }
}
