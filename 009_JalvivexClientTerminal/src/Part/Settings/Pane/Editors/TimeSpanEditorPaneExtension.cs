/*
 * Creates a TimeSpanEditor with a label and a nullability flag, binds it to a named property of an
 * object and adds it to a pane. The generic overload takes the property name from a lambda
 * expression.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
	public static class TimeSpanEditorPaneExtension
	{
		public static IEditorPane AddTimeSpanEditor(this IEditorPane pane, string label, object obj, string propertyName, bool isNullable)
		{
			// IsNullable is set before the value binding is created, so the binding works with the
			// final nullability mode.
			TimeSpanEditor editor = new TimeSpanEditor(label) {IsNullable = isNullable};
			editor.SetValueBinding(obj, propertyName);
			pane.AddEditor(editor);
			return pane;
		}

		public static IEditorPane AddTimeSpanEditor<T>(this IEditorPane pane, string label, object obj,
			Expression<Func<T>> propertyExpression, bool isNullable)
		{
			string propertyName = ReaderBase.GetPropertyName(propertyExpression);
			return AddTimeSpanEditor(pane, label, obj, propertyName, isNullable);
		}
	}
}
