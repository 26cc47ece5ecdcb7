/*
 * Lists chat conversations by string name and raises an event when a new conversation is added.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public interface IChatConversationsProvider
    {
        IEnumerable<string> GetAvailableConversations();

        event EventHandler<NewConversationAddedEventArgs> NewConversationAdded;
    }
}
