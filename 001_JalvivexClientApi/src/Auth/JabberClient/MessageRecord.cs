/*
 * One chat message. Sender, body, time and recipient are fixed at construction, while IsRead can
 * change later; the cache relies on this when it marks messages read in place.
 */
using System;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class MessageRecord
    {
        private readonly string sender;
        private readonly string body;
        private readonly DateTime time;
        private readonly string recipient;

        public MessageRecord(string sender, string body, DateTime time, string recipient, bool isRead)
        {
            this.sender = sender;
            this.body = body;
            this.time = time;
            this.recipient = recipient;
            IsRead = isRead;
        }

        public string Sender
        {
            get { return sender; }
        }

        public string Body
        {
            get { return body; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public string Recipient
        {
            get { return recipient; }
        }

        public bool IsRead { get; set; }

        /// <summary>
        /// Leaves out IsRead, so two records that differ only in read state print the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Sender: {0}, Body: {1}, Time: {2}, Recipient: {3}", sender, body, time, recipient);
        }

        public bool IsRelatedTo(string currentConversation)
        {
            if (string.IsNullOrEmpty(currentConversation))
            {
                return false;
            }

            if (sender == currentConversation)
            {
                return true;
            }

            if (recipient == currentConversation)
            {
                return true;
            }

            return false;
        }
    }
}
