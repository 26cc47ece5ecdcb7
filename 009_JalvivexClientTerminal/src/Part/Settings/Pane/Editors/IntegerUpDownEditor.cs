/*
 * An int spinner editor on UpDownEditorBase; its Create factory builds one with fixed bounds and
 * step and binds its value two-way to the property of obj that the expression names.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A spinner for an integer between minimum and maximum, stepping by increment.
    /// </summary>
    public class IntegerUpDownEditor : UpDownEditorBase<int>
    {
        public IntegerUpDownEditor(string label, int minimum, int maximum, int increment)
            : base(label, new IntegerUpDown(), minimum, maximum, increment)
        {
        }

        public static IntegerUpDownEditor Create<T>(string label, object obj, Expression<Func<T>> propertyExpression, int minimum, int maximum, int increment)
        {
            // The editor is not added to any pane here; the caller does that.
            var editor = new IntegerUpDownEditor(label, minimum, maximum, increment);
            editor.SetValueBinding(obj, ReaderBase.GetPropertyName(propertyExpression));
            return editor;
        }
    }
}
