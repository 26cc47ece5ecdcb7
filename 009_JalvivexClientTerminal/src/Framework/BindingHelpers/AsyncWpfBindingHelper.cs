using System.Windows;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Framework.BindingHelpers {
	public static class AsyncWpfBindingHelper {
		/// <summary>
		/// A two-way binding of the target to the source's property. WPF takes PropertyChanged raised
		/// on another thread to the target's own thread by itself.
		/// </summary>
		public static Binding GetBinding(DependencyObject target, object source, string propertyName) {
			return new Binding(propertyName) { Source = source, Mode = BindingMode.TwoWay };
		}
	}
}
