using System;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
	/// <summary>
	/// При удаления элемента из ItemsControl, вызывается Dispose у всех контролов этого элемента, реализующих IDisposable.
	/// Удобно для вкладок.
	/// </summary>
	public class DisposingItemsControl : ItemsControl
	{
		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			// Every IDisposable in the item container's visual tree is disposed before the base
			// cleanup.
			foreach (var disposable in VisualChildrenHelper.FindVisualChildren<IDisposable>(element))
				disposable.Dispose();

			base.ClearContainerForItemOverride(element, item);
		}
	}
}
