/*
 * Keeps an observable list of the messages in the settings' current conversation. ApplySettings
 * and any change of CurrentConversation reload the whole list through the UI-side resolver and
 * mark the conversation read. Messages raised by the provider come in through the background-side
 * resolver, are filtered to the current conversation, marked read and appended through the UI
 * side. Dispose must run to unhook both events and release the resolution.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.MessagesForm;

namespace Jalvivex.ClientTerminal.Part.MessagesControl
{
    /// <summary>
    /// The messages of the settings' current conversation; new ones are added as they arrive and are read once shown.
    /// </summary>
    public abstract class MessagesControlViewModel : AutoNotifyBaseClass, IDisposable, IMessagesControlViewModelUI, IMessagesControlViewModelBg
    {
        private readonly IJabberMessagesProvider messagesProvider;
        /// <summary>
        /// These resolvers come from the context resolution set up with the UI dispatcher; calls
        /// made through them reach this object's UI members and Bg members respectively.
        /// </summary>
        private readonly IMessagesControlViewModelUI uiResolver;
        private readonly IMessagesControlViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;
        private readonly ObservableCollection<MessageRecord> messages = new ObservableCollection<MessageRecord>();
        private MessagesFormSettings settings;

        public MessagesControlViewModel(IDispatcherProvider uiDispatcher, IJabberMessagesProvider messagesProvider)
        {
            this.messagesProvider = messagesProvider;
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out uiResolver, out backgroundResolver);
            // The handler is taken from backgroundResolver, and Dispose removes it through the
            // same resolver, so that removal matches the subscription.
            messagesProvider.MessageArrived += backgroundResolver.OnJabberMessagesProviderJabberMessageArrived;
        }

        public static MessagesControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance
                .Create<MessagesControlViewModel, IMessagesControlViewModelUI, IMessagesControlViewModelBg>(uiDispatcher);
        }

        public ObservableCollection<MessageRecord> Messages => messages;

        public void ApplySettings(MessagesFormSettings newSettings)
        {
            // The previous settings object is unhooked first, so a replaced object no longer
            // triggers reloads.
            if (settings != null)
                ((INotifyPropertyChanged)settings).PropertyChanged -= OnSettingsPropertyChanged;
            settings = newSettings;
            ((INotifyPropertyChanged)settings).PropertyChanged += OnSettingsPropertyChanged;
            // Reloads at once because the new settings may name a different conversation.
            uiResolver.ShowConversation();
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of CurrentConversation reloads the list; changes to other settings
            // properties are ignored.
            if (e.PropertyName == nameof(MessagesFormSettings.CurrentConversation))
                uiResolver.ShowConversation();
        }

        void IMessagesControlViewModelUI.ShowConversation()
        {
            // The list is cleared before the empty check, so an empty conversation name leaves no
            // messages shown.
            messages.Clear();
            var conversation = settings.CurrentConversation;
            if (string.IsNullOrEmpty(conversation))
                return;
            foreach (var record in messagesProvider.GetMessages(conversation))
                messages.Add(record);
            // The conversation is marked read only after all its messages have been copied into
            // the list.
            messagesProvider.MarkRead(conversation);
        }

        void IMessagesControlViewModelBg.OnJabberMessagesProviderJabberMessageArrived(object sender, ManagerMessageEventArgs e)
        {
            // Messages are dropped here if they arrive before ApplySettings or belong to another
            // conversation.
            if (settings == null || !e.Message.IsRelatedTo(settings.CurrentConversation))
                return;
            // The message is marked read because it is about to be shown, and it is then appended
            // through the UI resolver rather than added here directly.
            messagesProvider.MarkRead(e.Message);
            uiResolver.AddMessageRecord(e.Message);
        }

        void IMessagesControlViewModelUI.AddMessageRecord(MessageRecord record)
        {
            messages.Add(record);
        }

        public virtual void Dispose()
        {
            messagesProvider.MessageArrived -= backgroundResolver.OnJabberMessagesProviderJabberMessageArrived;
            if (settings != null)
                ((INotifyPropertyChanged)settings).PropertyChanged -= OnSettingsPropertyChanged;
            contextResolverHandle.Dispose();
        }
    }
}
