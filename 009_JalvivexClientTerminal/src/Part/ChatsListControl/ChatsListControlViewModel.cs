using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.MessagesForm;

namespace Jalvivex.ClientTerminal.Part.ChatsListControl
{
    /// <summary>
    /// One conversation of the chat list: whom it is with and how many of its messages are unread.
    /// </summary>
    public class ChatListRow : AutoNotifyBaseClass
    {
        private int unreadCount;
        private bool isVisible = true;

        public ChatListRow(string title, int unreadCount)
        {
            Title = title;
            this.unreadCount = unreadCount;
        }

        public string Title { get; private set; }

        public int UnreadCount
        {
            get { return unreadCount; }
            set { unreadCount = value; RaisePropertyChanged(nameof(UnreadCount)); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; RaisePropertyChanged(nameof(IsVisible)); }
        }
    }

    /// <summary>
    /// The conversations of the messages window. The selected one is the settings' current conversation; the
    /// settings' filter hides the rows whose title doesn't contain it.
    /// </summary>
    public abstract class ChatsListControlViewModel : AutoNotifyBaseClass, IDisposable, IChatsListControlViewModelUI, IChatsListControlViewModelBg
    {
        private readonly IChatConversationsProvider conversationsProvider;
        private readonly IJabberMessagesProvider messagesProvider;
        private readonly IChatsListControlViewModelUI uiResolver;
        private readonly IChatsListControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;
        private readonly ObservableCollection<ChatListRow> rows = new ObservableCollection<ChatListRow>();
        private MessagesFormSettings settings;

        public ChatsListControlViewModel(IDispatcherProvider uiDispatcher, IChatConversationsProvider conversationsProvider, IJabberMessagesProvider messagesProvider)
        {
            this.conversationsProvider = conversationsProvider;
            this.messagesProvider = messagesProvider;
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out uiResolver, out backgroundResolver);
            messagesProvider.MessageArrived += backgroundResolver.OnJabberMessagesProviderJabberMessageArrived;
            conversationsProvider.NewConversationAdded += OnNewConversationAdded;
            backgroundResolver.FillConversations();
        }

        public static ChatsListControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance
                .Create<ChatsListControlViewModel, IChatsListControlViewModelUI, IChatsListControlViewModelBg>(uiDispatcher);
        }

        public ObservableCollection<ChatListRow> Rows => rows;

        public virtual ChatListRow SelectedRow
        {
            get { return rows.FirstOrDefault(r => settings != null && r.Title == settings.CurrentConversation); }
            set
            {
                if (settings == null || value == null)
                    return;
                settings.CurrentConversation = value.Title;
                messagesProvider.MarkRead(value.Title);
                value.UnreadCount = 0;
            }
        }

        public virtual string Filter
        {
            get { return settings?.Filter; }
            set
            {
                if (settings != null)
                    settings.Filter = value;
            }
        }

        public void ApplySettings(MessagesFormSettings newSettings)
        {
            if (settings != null)
                ((INotifyPropertyChanged)settings).PropertyChanged -= OnSettingsPropertyChanged;
            settings = newSettings;
            ((INotifyPropertyChanged)settings).PropertyChanged += OnSettingsPropertyChanged;
            uiResolver.ApplyFilter();
            RaisePropertyChanged(nameof(SelectedRow));
            RaisePropertyChanged(nameof(Filter));
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MessagesFormSettings.Filter))
                uiResolver.ApplyFilter();
        }

        void IChatsListControlViewModelUI.ApplyFilter() => ApplyFilter();

        private void ApplyFilter()
        {
            var filter = settings?.Filter;
            foreach (var row in rows)
                row.IsVisible = string.IsNullOrEmpty(filter) || row.Title.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void OnNewConversationAdded(object sender, NewConversationAddedEventArgs e)
        {
            uiResolver.AddRow(e.Title, messagesProvider.GetUnreadMessagesCount(e.Title));
        }

        void IChatsListControlViewModelBg.FillConversations()
        {
            foreach (var conversation in conversationsProvider.GetAvailableConversations())
                uiResolver.AddRow(conversation, messagesProvider.GetUnreadMessagesCount(conversation));
        }

        void IChatsListControlViewModelBg.OnJabberMessagesProviderJabberMessageArrived(object sender, ManagerMessageEventArgs e)
        {
            foreach (var conversation in conversationsProvider.GetAvailableConversations().Where(c => e.Message.IsRelatedTo(c)))
                uiResolver.UpdateRow(new ChatListRow(conversation, messagesProvider.GetUnreadMessagesCount(conversation)));
        }

        void IChatsListControlViewModelUI.AddRow(string title, int unreadCount)
        {
            if (rows.Any(r => r.Title == title))
                return;
            rows.Add(new ChatListRow(title, unreadCount));
            ApplyFilter();
            // The settings' conversation may be the row just added (it comes after the settings).
            RaisePropertyChanged(nameof(SelectedRow));
        }

        /// <summary>
        /// Takes the unread count of the row's conversation (none for the one being read), adding the row if it is new.
        /// </summary>
        void IChatsListControlViewModelUI.UpdateRow(ChatListRow conversation)
        {
            var row = rows.FirstOrDefault(r => r.Title == conversation.Title);
            if (row == null)
                rows.Add(row = conversation);
            row.UnreadCount = settings != null && row.Title == settings.CurrentConversation ? 0 : conversation.UnreadCount;
            ApplyFilter();
        }

        public virtual void Dispose()
        {
            messagesProvider.MessageArrived -= backgroundResolver.OnJabberMessagesProviderJabberMessageArrived;
            conversationsProvider.NewConversationAdded -= OnNewConversationAdded;
            if (settings != null)
                ((INotifyPropertyChanged)settings).PropertyChanged -= OnSettingsPropertyChanged;
            contextResolverHandle.Dispose();
        }
    }
}
