/*
 * A double spinner editor built on UpDownEditorBase, so the bounds and step live on the editor and
 * the spinner is bound to them. The Create factories build one and bind its value two-way to a
 * property of obj, given either by name or by an expression.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A spinner for a double between minimum and maximum, stepping by increment.
    /// </summary>
    public class DoubleUpDownEditor : UpDownEditorBase<double>
    {
        public DoubleUpDownEditor(string label, double minimum, double maximum, double increment)
            : base(label, new DoubleUpDown(), minimum, maximum, increment)
        {
        }

        public static DoubleUpDownEditor Create(string label, object obj, string propertyName, double minimum, double maximum, double increment)
        {
            var editor = new DoubleUpDownEditor(label, minimum, maximum, increment);
            editor.SetValueBinding(obj, propertyName);
            return editor;
        }

        /// <summary>
        /// The expression form only derives the property name and defers to the string overload.
        /// </summary>
        public static DoubleUpDownEditor Create<T>(string label, object obj, Expression<Func<T>> propertyExpression, double minimum, double maximum, double increment)
        {
            return Create(label, obj, ReaderBase.GetPropertyName(propertyExpression), minimum, maximum, increment);
        }
    }
}
