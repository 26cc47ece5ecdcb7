/*
 * In-memory message history backed by an IJabberStorage. It loads all records at construction and
 * registers every sender and recipient as a conversation. After each change it saves the whole
 * list back. Reads and writes of the list take a lock on it, while each storage save runs outside
 * the lock on a copy taken under it. SaveMessage also raises MessageArrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class JabberMessagesCache : IJabberMessagesProvider
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IJabberStorage storage;
        private readonly List<MessageRecord> recordsCache;

        /// <summary>
        /// Conversations are seeded from the loaded history, so names from earlier chats are
        /// registered, or buffered until identity is set, before any new message arrives.
        /// </summary>
        public JabberMessagesCache(IJabberStorage storage, JabberConversationsProvider jabberConversationsProvider)
        {
            this.storage = storage;
            recordsCache = new List<MessageRecord>(storage.LoadCache());

            foreach (var conversation in GetAvailableConversations())
            {
                jabberConversationsProvider.TryAddConversationAndNotify(conversation);
            }
        }

        public void MarkRead(MessageRecord record)
        {
            logger.Info("Trying to set message read for {0} conversation...", record.Sender);
            // The flag is changed on the shared record object, so the copy saved below already
            // carries it.
            record.IsRead = true;
            List<MessageRecord> recordsToWrite;
            lock (recordsCache)
            {
                recordsToWrite = recordsCache.ToList();
            }

            storage.SaveCache(recordsToWrite);
        }

        public int GetUnreadMessagesCount(string conversation)
        {
            // Counts over the filtered copy from GetMessages; for example, three records for a
            // conversation with one of them read gives 2.
            return GetMessages(conversation).Count(x => x.IsRead == false);
        }

        public void MarkRead(string conversation)
        {
            logger.Info("Trying to set all messages read for {0} conversation...", conversation);
            // GetMessages does not filter on IsRead, so every message of the conversation is
            // marked. A conversation with no messages returns early without saving.
            List<MessageRecord> unreadMessages = GetMessages(conversation).ToList();
            if (unreadMessages.Count == 0)
            {
                return;
            }

            foreach (MessageRecord unreadMessage in unreadMessages)
            {
                unreadMessage.IsRead = true;
            }
            List<MessageRecord> recordsToWrite;
            lock (recordsCache)
            {
                recordsToWrite = recordsCache.ToList();
            }

            storage.SaveCache(recordsToWrite);
        }

        public void SaveMessage(MessageRecord message)
        {
            List<MessageRecord> recordsToWrite;
            lock (recordsCache)
            {
                recordsCache.Add(message);
                recordsToWrite = recordsCache.ToList();
            }
            storage.SaveCache(recordsToWrite);
            EventUtil.Raise(MessageArrived, this, new ManagerMessageEventArgs(message));
        }

        public event EventHandler<ManagerMessageEventArgs> MessageArrived;

        public IEnumerable<MessageRecord> GetMessages(string conversation)
        {
            lock (recordsCache)
            {
                // Matches on Sender or Recipient with ordinal, case-sensitive string equality, so
                // conversation names must match exactly. ToList copies the matches while the lock
                // is held.
                return recordsCache.Where(x => x.Sender == conversation || x.Recipient == conversation).ToList();
            }
        }

        private IEnumerable<string> GetAvailableConversations()
        {
            var availableConversations = new HashSet<string>();
            lock (recordsCache)
            {
                var sender = recordsCache.Select(x => x.Sender);
                var recipient = recordsCache.Select(x => x.Recipient);
                availableConversations.UnionWith(recipient);
                availableConversations.UnionWith(sender);
            }
            return availableConversations;
        }
    }
}
