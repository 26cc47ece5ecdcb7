/*
 * Wraps one WindowItem as a tree leaf. Its title follows the window's caption when the window
 * reports caption changes. When the window is settings-aware, a persist id or category change is
 * copied onto the WindowItem and ReloadRequired is raised, which the presenter uses to reopen the
 * item.
 */
using System;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Window.Models;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Settings.Window.ViewModels
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class ItemViewModel : TreeViewItemBase
	{
		private readonly WindowItem window;
		private string title;

		public ItemViewModel(WindowItem window)
		{
			this.window = window;
			title = window.Title;
			if (window.Tag is IDynamicCaptionWindow)
			{
				var captionWindow = window.Tag as IDynamicCaptionWindow;
				title = captionWindow.Caption;
				// Assigning Title goes through the notifying proxy, which raises FullTitle as well
				// through the PropertyChanged handler below.
				captionWindow.CaptionChanged += (menuWindow, s) => Title = captionWindow.Caption;
			}
			if (window.Tag is ISettingsAwareWindow)
			{
				var settingsItem = window.Tag as ISettingsAwareWindow;
				settingsItem.PersistIdChanged += (sender, args) =>
				{
					window.PersistId = args.NewId;
					OnReloadRequired();
				};
				settingsItem.CategoryChanged += (sender, args) =>
				{
					window.CategoryId = args.NewId;
					OnReloadRequired();
				};
			}
			PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == nameof(Title))
					RaisePropertyChanged(nameof(FullTitle));
			};
		}

		/// <summary>
		/// Items have no group title: reading it returns null and setting it throws.
		/// </summary>
		[Obsolete("This property is used only in the group items.")]
		public override string GroupTitle
		{
			get { return null; }
			set { throw new NotSupportedException("This property is used only in the group items."); }
		}

		public override string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// Prefixes the parent's title, so parent "Chart" and title "Colors" give "Chart &gt;
		/// Colors".
		/// </summary>
		public override string FullTitle => $"{window.Parent.Title} > {title}";

		public WindowItem Window => window;

		public event EventHandler ReloadRequired;

		protected virtual void OnReloadRequired()
		{
			ReloadRequired?.Invoke(this, EventArgs.Empty);
		}
	}
}
