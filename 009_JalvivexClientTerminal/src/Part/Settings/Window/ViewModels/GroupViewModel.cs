/*
 * Presents one WindowGroup as a tree node and mirrors the group's Items into an
 * ObservableCollection of ItemViewModel proxies in the same order. Changes to the source
 * collection are replayed on the dispatcher thread of the given dispatcher object, action by
 * action, so the two collections keep the same indices.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Settings.Window.Models;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Settings.Window.ViewModels
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class GroupViewModel : TreeViewItemBase
	{
		private readonly WindowGroup group;
		private readonly IDispatcherObject dispatcherObject;
		private readonly ObservableCollection<ItemViewModel> items;
		private string groupTitle;
		private string title;

		public GroupViewModel(WindowGroup group, IDispatcherObject dispatcherObject)
		{
			this.group = group;
			this.dispatcherObject = dispatcherObject;
			title = group.Title;
			groupTitle = group.SectionTitle;
			items = new ObservableCollection<ItemViewModel>(
				group.Items.Select(item => AutoNotifyPropertyChangedProxyCreator.Instance.Create<ItemViewModel>(item)));
			group.Items.CollectionChanged += OnItemsCollectionChanged;

			// FullTitle is derived from Title, so a Title change also raises a change notification
			// for FullTitle.
			PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == nameof(Title))
					RaisePropertyChanged(nameof(FullTitle));
			};
		}

		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// If the dispatcher thread has ended, the change is dropped. A call from another
			// thread is re-run synchronously on the dispatcher with a five-second timeout and then
			// returns, so the change is applied only once.
			if (!dispatcherObject.Dispatcher.Thread.IsAlive)
				return;
			if (!dispatcherObject.Dispatcher.CheckAccess())
			{
				dispatcherObject.Dispatcher.Invoke(new Action<object, NotifyCollectionChangedEventArgs>(OnItemsCollectionChanged),
					TimeSpan.FromSeconds(5), sender, args);
				return;
			}
			switch (args.Action)
			{
				// Removes at the same index OldItems.Count times, because each removal shifts the
				// next item down: a start of 2 and a count of 3 drops the old indices 2, 3 and 4.
				case NotifyCollectionChangedAction.Remove:
					for (var i = 0; i < args.OldItems.Count; i++)
						items.RemoveAt(args.OldStartingIndex);
					break;

				// New proxies are inserted at consecutive indices from NewStartingIndex, which
				// keeps the source order.
				case NotifyCollectionChangedAction.Add:
					for (var i = 0; i < args.NewItems.Count; i++)
					{
						var item = (WindowItem) args.NewItems[i];
						var proxiedItem = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ItemViewModel>(item);
						items.Insert(args.NewStartingIndex + i, proxiedItem);
					}
					break;

				// Handled as a removal of the old block followed by an insertion of the new one at
				// NewStartingIndex.
				case NotifyCollectionChangedAction.Replace:
					for (var i = 0; i < args.OldItems.Count; i++)
						items.RemoveAt(args.OldStartingIndex);
					for (var i = 0; i < args.NewItems.Count; i++)
					{
						var item = (WindowItem)args.NewItems[i];
						var proxiedItem = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ItemViewModel>(item);
						items.Insert(args.NewStartingIndex + i, proxiedItem);
					}
					break;

				// Rebuilds every proxy from group.Items, because a Reset carries no item lists.
				case NotifyCollectionChangedAction.Reset:
					items.Clear();
					for (var i = 0; i < group.Items.Count; i++)
					{
						var item = group.Items[i];
						var proxiedItem = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ItemViewModel>(item);
						items.Add(proxiedItem);
					}
					break;

				case NotifyCollectionChangedAction.Move:
					// Moves the block one item at a time. Moving up, its last item goes to the new
					// start each step: with OldStartingIndex 2, a count of 2 and NewStartingIndex 0,
					// index 3 moves to 0 twice. Moving down, its first item goes to the new end.
					for (var i = 0; i < args.OldItems.Count; i++)
						if (args.NewStartingIndex < args.OldStartingIndex)
							items.Move(args.OldStartingIndex + args.OldItems.Count - 1, args.NewStartingIndex);
						else
							items.Move(args.OldStartingIndex, args.NewStartingIndex + args.OldItems.Count - 1);
					break;

				default:
					return;
			}
		}

		public override string GroupTitle
		{
			get { return groupTitle; }
			set { groupTitle = value; }
		}

		public override string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// A group's breadcrumb is its own title alone.
		/// </summary>
		public override string FullTitle => title;

		public ObservableCollection<ItemViewModel> Items => items;
		public WindowGroup Group => group;
	}
}
