/*
 * Menu entry model used for root menus, captions, separators, window-opening commands and entries
 * for open windows; instances are created as Castle proxies, and Children can be swapped for a
 * collection owned elsewhere.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;
using Castle.DynamicProxy;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Manager;
using System;

namespace Jalvivex.ClientTerminal.Part.WindowMenu
{
    /// <summary>
    /// The Castle interceptor only reaches virtual members, which is why the settable properties
    /// other than Children are virtual.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class MenuItemModel : AutoNotifyBaseClass
    {
        private bool isVisible;

        protected MenuItemModel()
        {
            Children = new ObservableCollection<MenuItemModel>();
            isVisible = true;
        }

        public virtual string Header { get; set; }

        public virtual ICommand Command { get; set; }

        public virtual bool IsSingleton { get; set; }

        public virtual bool IsCaption { get; set; }

        public virtual bool IsSeparator { get; set; }

        public virtual bool IsGroupMember { get; set; }

        public virtual double Position { get; set; }

        public virtual Type PresenterType { get; set; }

        public virtual IManagedPresenter Window { get; set; }

        /// <summary>
        /// An item that is never given an id holds DependencyProperty.UnsetValue rather than null.
        /// </summary>
        private object automationId = DependencyProperty.UnsetValue;

        public virtual object AutomationId
        {
            get => automationId;
            set => automationId = value;
        }

        public ObservableCollection<MenuItemModel> Children { get; private set; }

        public virtual bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// Rebuilds the header in the same "WindowType: Caption" form used when the entry was
        /// created; senders that are not IManagedPresenter are ignored.
        /// </summary>
        public void WindowCaptionChanged(object sender, EventArgs e)
        {
            var window = sender as IManagedPresenter;
            if(window == null) return;

            Header = $"{window.WindowType}: {window.Caption}";
        }

        /// <summary>
        /// Replaces Children by reference, so later changes to the passed collection show up as
        /// this item's children.
        /// </summary>
        public void AttachCollection(ObservableCollection<MenuItemModel> windowsMenuCollection)
        {
            Children = windowsMenuCollection;
        }
    }
}
