/*
 * Pairs a dependency property with the binding to set on it; both are fixed once the object is
 * constructed.
 */
using System.Windows;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane
{
	public class ExtraBindingItem
	{
		readonly DependencyProperty property;
		readonly BindingBase binding;

		public ExtraBindingItem(DependencyProperty property, BindingBase binding)
		{
			this.property = property;
			this.binding = binding;
		}

		public DependencyProperty Property { get { return property; } }
		public BindingBase Binding { get { return binding; } }
	}
}
