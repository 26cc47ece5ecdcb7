/*
 * Event data naming a conversation the first time JabberConversationsProvider adds it; Title holds
 * the login or group name.
 */
using System;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class NewConversationAddedEventArgs : EventArgs
    {
        private readonly string title;

        public NewConversationAddedEventArgs(string title)
        {
            this.title = title;
        }

        public string Title
        {
            get { return title; }
        }
    }
}
