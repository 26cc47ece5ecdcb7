using System;
using System.Linq.Expressions;
using Jalvivex.Config.Reader.Impl.Base;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A spinner for a decimal between minimum and maximum, stepping by increment.
    /// </summary>
    public class DecimalUpDownEditor : EditorItemBase
    {
        public DecimalUpDownEditor(string label, decimal minimum, decimal maximum, decimal increment)
            : base(label, new DecimalUpDown { Minimum = minimum, Maximum = maximum, Increment = increment }, DecimalUpDown.ValueProperty)
        {
        }

        public static DecimalUpDownEditor Create<T>(string label, object obj, Expression<Func<T>> propertyExpression, decimal minimum, decimal maximum, decimal increment)
        {
            var editor = new DecimalUpDownEditor(label, minimum, maximum, increment);
            editor.SetValueBinding(obj, ReaderBase.GetPropertyName(propertyExpression));
            return editor;
        }
    }

    public static class DecimalUpDownEditorPaneExtension
    {
        public static IEditorPane AddDecimalUpDownEditor<T>(this IEditorPane pane, string label, object obj, Expression<Func<T>> propertyExpression, decimal minimum, decimal maximum, decimal increment)
        {
            return pane.AddCustomEditor(DecimalUpDownEditor.Create(label, obj, propertyExpression, minimum, maximum, increment), false);
        }
    }
}
