/*
 * Shows one editor control for whatever object is in EditedValue, choosing it from the
 * EditorInterfaceAttribute on the value's runtime type. Setting EditedValue creates the editor
 * through the static factory, adds it to EditorContainer and binds the named property of that
 * editor two-way back to EditedValue. A null value or Dispose removes and disposes the editor. The
 * factory is shared by all instances, so the Windsor initializer must run before editors are built
 * for its container to be used.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.Factory;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Castle.Windsor;


namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
	public partial class CustomEditorControl : IDisposable
	{
		/// <summary>
		/// Defaults to SimpleObjectFactory until SetControlFactory replaces it for every instance.
		/// </summary>
		private static IObjectFactory<Control> controlFactory = new SimpleObjectFactory<Control>();

		public static void SetControlFactory(IObjectFactory<Control> newFactory) { controlFactory = newFactory; }

		public CustomEditorControl()
		{
			InitializeComponent();
		}

		#region EditedValue

		public static readonly DependencyProperty EditedValueProperty;

		private static void EditedValuePropertyChangedCallback(DependencyObject dependencyObject,
		                                                       DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			((CustomEditorControl) dependencyObject).SetEditedValue(dependencyPropertyChangedEventArgs.NewValue);
		}

		static CustomEditorControl()
		{
			// The default is null, so the callback runs only once a non-null value arrives or a
			// value changes.
			EditedValueProperty = DependencyProperty.Register("EditedValue", typeof (object), typeof (CustomEditorControl),
			                                                  new PropertyMetadata(null, EditedValuePropertyChangedCallback));
		}

		public object EditedValue
		{
			get { return GetValue(EditedValueProperty); }
			set { SetValue(EditedValueProperty, value); }
		}

		#endregion

		private EditorInterfaceAttribute currentEditorAttr;
		private Control currentEditor;

		/// <summary>
		/// Bindings are cleared before the editor is removed and disposed, which detaches it from
		/// EditedValue. Both fields are reset so the next value builds a fresh editor.
		/// </summary>
		private void DeinitEditor()
		{
			if (currentEditor == null)
				return;

			//clear bindings
			BindingOperations.ClearAllBindings(currentEditor);
			EditorContainer.Children.Remove(currentEditor);

			(currentEditor as IDisposable)?.Dispose();
			currentEditor = null;
			currentEditorAttr = null;
		}

		private void SetEditedValue(object value)
		{
			if (value == null)
			{
				DeinitEditor();
				return;
			}

			// Inherit is false, so the attribute must sit on the exact runtime type. Only the
			// first attribute found is used.
			var attrs = value.GetType().GetCustomAttributes(typeof (EditorInterfaceAttribute), false);
			if (attrs.Length == 0)
				throw new InvalidOperationException("Type " + value.GetType().Name +
				                                    " doesn't have EventEditorInterfaceAttribute with the editor type");

			var attr = attrs[0] as EditorInterfaceAttribute;
			if (attr == null)
				throw new InvalidOperationException("Asked for one type of attribute, but apparently got another one");

			// When the same editor type is already shown, it is kept, and its existing binding
			// carries the new value.
			if (currentEditor != null)
			{
				if (attr.EditorType == currentEditor.GetType())
					return;
				DeinitEditor();
			}

			// A null result from the factory is reported as the type not being a WPF control.
			var newEditor = controlFactory.Get(attr.EditorType);
			if (newEditor == null)
				throw new InvalidOperationException("Editor type '" + attr.EditorType.Name + "' isn't a WPF control");

			newEditor.VerticalAlignment = VerticalAlignment.Top;
			newEditor.HorizontalAlignment = HorizontalAlignment.Stretch;

			EditorContainer.Children.Add(newEditor);
			currentEditor = newEditor;
			currentEditorAttr = attr;

			// Example: EditorType X with DependencyPropertyName "Value" resolves X.Value, and a
			// null descriptor means X has no such property.
			var descriptor = DependencyPropertyDescriptor.FromName(
				attr.DependencyPropertyName,
				attr.EditorType,
				attr.EditorType);

			if (descriptor == null)
				throw new InvalidOperationException("Editor of type " + attr.EditorType.Name + " doesn't have property named '" +
				                                    attr.DependencyPropertyName + "'");

			var dependencyProperty = descriptor.DependencyProperty;

			if (dependencyProperty == null)
				throw new InvalidOperationException("Editor of type " + attr.EditorType.Name +
				                                    " doesn't have dependency property named '" + attr.DependencyPropertyName + "'");

			// The editor writes edits back into EditedValue through this binding.
			var dataBinding = new Binding("EditedValue")
			{
				Source = this,
				Mode = BindingMode.TwoWay
			};

			newEditor.SetBinding(dependencyProperty, dataBinding);
		}

		/// <summary>
		/// Calling this twice is harmless, since DeinitEditor returns when no editor is present.
		/// </summary>
		public void Dispose()
		{
			DeinitEditor();
		}
	}

	public class CustomEditorControlWindsorFactoryInitializer
	{
		/// <summary>
		/// Creating this object switches the factory for all CustomEditorControl instances to
		/// resolve editors from the container.
		/// </summary>
		public CustomEditorControlWindsorFactoryInitializer(IWindsorContainer windsorContainer)
		{
			CustomEditorControl.SetControlFactory(new WindsorObjectFactory<Control>(windsorContainer));
		}
	}
}
