/*
 * Adds a DoubleUpDownEditor to an editor pane and hands back what AddCustomEditor returns, so
 * calls can be chained. The editor is built by DoubleUpDownEditor.Create from a label, target
 * object, property, minimum, maximum and increment. Both overloads pass false to AddCustomEditor.
 */
using System;
using System.Linq.Expressions;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary> Класс-расширеие добавления <see cref="DoubleUpDownEditor"/> на <see cref="IEditorPane"/> </summary>
    public static class DoubleUpDownEditorPaneExtension
    {
        /// <summary> Добавить <see cref="DoubleUpDownEditor"/></summary>
        public static IEditorPane AddDoubleUpDownEditor(this IEditorPane pane, string label, object obj, string propertyName, double minimum, double maximum, double increment)
        {
            // Unlike the colour editor, construction and binding are left to the Create factory
            // rather than done here.
            return pane.AddCustomEditor(DoubleUpDownEditor.Create(label, obj, propertyName, minimum, maximum, increment), false);
        }

        /// <summary> Добавить <see cref="DoubleUpDownEditor"/></summary>
        public static IEditorPane AddDoubleUpDownEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, double minimum, double maximum, double increment)
        {
            // The expression goes to Create as is, instead of being reduced to a name here as the
            // colour editor does.
            return pane.AddCustomEditor(DoubleUpDownEditor.Create(label, obj, propertyExpression, minimum, maximum, increment), false);
        }
    }
}
