/*
 * Serves chat messages grouped by conversation name: it raises MessageArrived, returns messages
 * and unread counts per conversation, and marks either a conversation or one record read.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public interface IJabberMessagesProvider
    {
        event EventHandler<ManagerMessageEventArgs> MessageArrived;

        IEnumerable<MessageRecord> GetMessages(string conversation);
        int GetUnreadMessagesCount(string conversation);
        void MarkRead(string conversation);
        void MarkRead(MessageRecord record);
    }
}
