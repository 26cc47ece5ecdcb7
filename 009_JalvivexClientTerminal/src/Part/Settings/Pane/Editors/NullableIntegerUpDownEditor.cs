/*
 * Adapts a nullable int setting to an integer spinner through a value converter, and adds
 * extension methods that create the spinner, bind it to a named property and add it to an editor
 * pane. The expression overload resolves the property name, then delegates to the string overload.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using Jalvivex.Config.Reader.Impl.Base;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
	internal class NullableIntToIntConverter : IValueConverter
	{
		/// <summary>
		/// A null setting yields UnsetValue, so the binding shows the fallback or default value
		/// instead of a value taken from the setting.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return DependencyProperty.UnsetValue;
			return ((int?) value).Value;
		}

		/// <summary>
		/// An int passes through unchanged. Anything else, such as null after the user clears the
		/// spinner, returns UnsetValue, so nothing is written back and the setting keeps its
		/// previous value.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int)
				return (int) value;
			return DependencyProperty.UnsetValue;
		}
	}

	/// <summary>
	/// An integer spinner for a nullable setting: a null setting shows the spinner's default, and
	/// clearing the spinner does not write null back.
	/// </summary>
	public class NullableIntegerUpDownEditor : IntegerUpDownEditor
	{
		public NullableIntegerUpDownEditor(string label, int minimum, int maximum, int increment)
			: base(label, minimum, maximum, increment)
		{
		}

		protected override IValueConverter ValueConverter
		{
			// A new converter instance is created on each read of this property.
			get { return new NullableIntToIntConverter(); }
		}
	}

	public static class NullableIntergerUpDownEditorPaneExtension
	{
		public static IEditorPane AddNullableIntegerUpDownEditor(this IEditorPane pane, string label, object obj, string propertyName,
			int minimum, int maximum, int increment)
		{
			NullableIntegerUpDownEditor editor = new NullableIntegerUpDownEditor(label, minimum, maximum, increment);
			// The binding is set before the editor is added to the pane.
			editor.SetValueBinding(obj, propertyName);
			pane.AddEditor(editor);
			return pane;
		}

		public static IEditorPane AddNullableIntegerUpDownEditor<T>(this IEditorPane pane, string label, object obj,
			Expression<Func<T>> propertyExpression, int minimum, int maximum, int increment)
		{
			// The property name is taken from the lambda, for example () => s.Timeout gives
			// "Timeout", and the call then goes through the string overload.
			string propertyName = ReaderBase.GetPropertyName(propertyExpression);
			return AddNullableIntegerUpDownEditor(pane, label, obj, propertyName, minimum, maximum, increment);
		}
	}
}
