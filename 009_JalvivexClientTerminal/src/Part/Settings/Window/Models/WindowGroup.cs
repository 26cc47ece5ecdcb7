/*
 * Models one group in the window-settings tree: every window of one type, held as an observable
 * list of WindowItem entries. The list has an optional "Default" entry at index 0, then entries
 * for open windows (whose Tag is the window), and then named persist-id entries (whose Tag is
 * false) at the end. The fluent Show methods turn these parts on and off. While open windows are
 * shown, the group follows the manager's OpenWindows collection. Each open-window entry removes
 * itself when its window raises PresenterDisposing, and Dispose detaches the collection handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Jalvivex.ClientTerminal.Framework.Settings;
using Castle.Core;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Part.Settings.Window.Models
{
	public class WindowGroup : IGroupSettingsObject, IWindowSettingsItem, IDisposable
	{
		private readonly IWindowSettingsManager manager;
		private readonly Type windowType;
		private readonly List<KeyValuePair<string, string>> additionalPersistIds = new List<KeyValuePair<string, string>>(2);

		public WindowGroup([NotNull] IWindowSettingsManager manager, [NotNull] Type windowType)
		{
			this.manager = manager;
			this.windowType = windowType;
		}

		public string Title { get; set; }

		private string sectionTitle = SettingsSectionNames.WindowsSectionName;
		public string SectionTitle { get { return sectionTitle; } set { sectionTitle = value; } }

		public Type WindowType { get { return windowType; } }
		public string PersistId { get; set; }
		public string CategoryId { get; set; }

		public ISettings Settings { get; set; }
		public ISettingsSnapshot InitialSettingsSnapshot { get; set; }

		public ISettingsInterfaceInstaller InterfaceInstaller { get; set; }

		private readonly ObservableCollection<WindowItem> items = new ObservableCollection<WindowItem>();
		public ObservableCollection<WindowItem> Items { get { return items; } }

		#region Fluent implementation of IGroupSettingsObject

		public IGroupSettingsObject SetSectionName([NotNull] string sectionName)
		{
			sectionTitle = sectionName;
			return this;
		}

		public IGroupSettingsObject SetGroupName([NotNull] string groupName)
		{
			Title = groupName;
			return this;
		}

		public IGroupSettingsObject ShowGroupItemId([NotNull] string persistId, [CanBeNull] string categoryId)
		{
			PersistId = persistId;
			CategoryId = categoryId;
			return this;
		}

		private bool showDefaultItem;

		/// <summary>
		/// Acts only when the flag changes, so repeated calls add nothing twice. The default
		/// entry's persist id is the type name plus "_Default"; for a type named ChartWindow it is
		/// "ChartWindow_Default". Removal takes index 0, where the default entry was inserted.
		/// </summary>
		public IGroupSettingsObject ShowDefaultItem(bool showDefaultItem = true)
		{
			if (this.showDefaultItem != showDefaultItem)
			{
				if (showDefaultItem)
				{
					WindowItem item = new WindowItem(this, windowType)
					{
						Title = "Default",
						PersistId = windowType.Name + "_Default"
					};
					items.Insert(0, item);
				}
				else
					items.RemoveAt(0);
			}
			this.showDefaultItem = showDefaultItem;
			return this;
		}

		private Action<object> GenerateWindowRemovingPresenterDisposingHandler(WindowItem item, ISettingsAwareWindow openWindow)
		{
			Action<object> eventHandler = null;
			// The variable is declared as null first so the lambda can capture it and unsubscribe
			// itself the first time it fires, before it removes its entry.
			eventHandler = obj =>
			{
				openWindow.PresenterDisposing -= eventHandler;
				items.Remove(item);
			};
			return eventHandler;
		}

		/// <param name="lastPosition">WARNING: This argument function MODIFIES at the end</param>
		private void AddOpenWindow(ISettingsAwareWindow openWindow, ref int lastPosition)
		{
			// Windows not of this group's type are skipped. lastPosition is advanced after each
			// insert, so windows added in one pass keep their order and stay ahead of the trailing
			// named entries.
			if(!windowType.IsInstanceOfType(openWindow))
				return;

			WindowItem openWindowItem = new WindowItem(this, WindowType)
			{
				Title = openWindow.Caption,
				PersistId = openWindow.PersistId,
				CategoryId = openWindow.CategoryId,
				Tag = openWindow
			};
			items.Insert(lastPosition++, openWindowItem);

			openWindow.PresenterDisposing += GenerateWindowRemovingPresenterDisposingHandler(openWindowItem, openWindow);
		}

		private void AddOpenWindows()
		{
			// Steps back over the trailing Tag == false entries so open windows are inserted
			// before the named ones. For example, with [Default, A(false), B(false)], lastPosition
			// goes from 3 to 1, and open windows land at 1, 2 and so on.
			int lastPosition = items.Count;
			while (lastPosition > 0 && items[lastPosition - 1].Tag is bool && !((bool) items[lastPosition - 1].Tag))
			{
				lastPosition--;
			}
			foreach (ISettingsAwareWindow openWindow in manager.OpenWindows)
				AddOpenWindow(openWindow, ref lastPosition);
		}

		private bool showOpenWindows;

		public IGroupSettingsObject ShowOpenWindows(bool showOpenWindows = true)
		{
			if (this.showOpenWindows != showOpenWindows)
			{
				if(showOpenWindows)
				{
					// Existing windows are listed first, and then later additions are followed
					// through the event.
					AddOpenWindows();
					manager.OpenWindows.CollectionChanged += OnOpenWindowsCollectionChanged;
				}
				else
				{
					manager.OpenWindows.CollectionChanged -= OnOpenWindowsCollectionChanged;
					// Removes open-window entries in place, moving the index forward only past
					// entries that are kept.
					int i = 0;
					while(i < items.Count)
					{
						if(items[i].Tag is ISettingsAwareWindow)
							items.RemoveAt(i);
						else
							++i;
					}
				}
			}
			this.showOpenWindows = showOpenWindows;
			return this;
		}

		private void OnOpenWindowsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			int lastPosition = items.Count;
			while (lastPosition > 0 && items[lastPosition - 1].Tag is bool && !((bool)items[lastPosition - 1].Tag))
			{
				lastPosition--;
			}
			// Remove and Move change nothing here; open-window entries are removed by their
			// PresenterDisposing handlers instead.
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Add:
					for (int i = 0; i < args.NewItems.Count; ++i)
					{
						ISettingsAwareWindow newObject = args.NewItems[i] as ISettingsAwareWindow;
						// An element that is not an ISettingsAwareWindow ends the handling of this
						// event, so later elements in the same batch are not added.
						if (newObject == null)
							return;
						AddOpenWindow(newObject, ref lastPosition);
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					throw new NotImplementedException("We can't handle Replace operation for SettingsManager.OpenWindows collection");
				case NotifyCollectionChangedAction.Reset:
					// Reset removes only the open-window items, keeping the default and named ones,
					// and then adds the open windows back.
					for (int i = items.Count - 1; i >= 0; --i)
						if (items[i].Tag is ISettingsAwareWindow)
							items.RemoveAt(i);
					AddOpenWindows();
					break;
			}
		}

		public IGroupSettingsObject ShowPersistId(string persistId, string categoryId, string title)
		{
			// Appends the entry at the end with Tag false, which marks it as a named entry that
			// open windows are inserted in front of.
			additionalPersistIds.Add(new KeyValuePair<string, string>(persistId, title));
			WindowItem item = new WindowItem(this, windowType)
			{
				Title = title,
				PersistId = persistId,
				CategoryId = categoryId,
				Tag = false
			};
			items.Add(item);
			return this;
		}
		#endregion

		public void Dispose()
		{
			// Unsubscribes only when ShowOpenWindows(true) left a subscription. Any
			// PresenterDisposing handlers stay on their windows until they fire.
			if(showOpenWindows)
				manager.OpenWindows.CollectionChanged -= OnOpenWindowsCollectionChanged;
		}
	}

	public class WindowItem : IWindowSettingsItem
	{
		/// <summary>
		/// A single entry in a WindowGroup. Tag tells the kinds apart: the window object for an
		/// open window, false for a named persist id, and unset for the default entry.
		/// </summary>
		private readonly WindowGroup parent;
		[NotNull] public WindowGroup Parent { get { return parent; } }

		private readonly Type windowType;

		public WindowItem([NotNull] WindowGroup parent, [NotNull] Type windowType)
		{
			this.parent = parent;
			this.windowType = windowType;
		}

		public string Title { get; set; }

		[Obsolete("This property is used only in the group items.")]
		public string SectionTitle { get { return null; } set { throw new NotSupportedException("This property is used only in the group items."); } }

		public Type WindowType { get { return windowType; } }
		private string persistId;
		/// <summary>
		/// Changing the persist id or category id clears Settings, so settings loaded for the old
		/// identity are not reused.
		/// </summary>
		public string PersistId { get { return persistId; } set { persistId = value; Settings = null; } }
		private string categoryId;
		public string CategoryId { get { return categoryId; } set { categoryId = value; Settings = null; } }

		public ISettings Settings { get; set; }
		public ISettingsSnapshot InitialSettingsSnapshot { get; set; }

		/// <summary>
		/// The installer belongs to the parent group, so setting it through any item changes it for
		/// the group and for every sibling.
		/// </summary>
		public ISettingsInterfaceInstaller InterfaceInstaller { get { return parent.InterfaceInstaller; } set { parent.InterfaceInstaller = value; } }

		public object Tag { get; set; }
	}
}
