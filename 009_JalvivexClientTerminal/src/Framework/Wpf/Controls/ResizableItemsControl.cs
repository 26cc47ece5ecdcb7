using System;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls
{
	/// <summary>
	/// Items control that reports each item's view once that view has loaded, so the owner can
	/// reach the controls inside it.
	/// </summary>
	public class ResizableItemsControl : ItemsControl
	{
		public event EventHandler<ItemLoadedEventArgs> ItemLoaded;

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			var view = (FrameworkElement)element;
			RoutedEventHandler onLoaded = null;
			onLoaded = (sender, args) =>
			{
				view.Loaded -= onLoaded;
				ItemLoaded?.Invoke(this, new ItemLoadedEventArgs(view));
			};
			view.Loaded += onLoaded;
		}
	}

	public class ItemLoadedEventArgs : EventArgs
	{
		public ItemLoadedEventArgs(FrameworkElement itemView)
		{
			ItemView = itemView;
		}

		public FrameworkElement ItemView { get; }
	}
}
