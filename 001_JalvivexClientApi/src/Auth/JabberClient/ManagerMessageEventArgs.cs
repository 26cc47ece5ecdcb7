/*
 * Event data carrying one MessageRecord. JabberMessagesCache raises it from SaveMessage, which
 * JabberProxy also calls for messages it sends.
 */
using System;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class ManagerMessageEventArgs : EventArgs
    {
        private readonly MessageRecord message;

        public ManagerMessageEventArgs(MessageRecord message)
        {
            this.message = message;
        }

        public MessageRecord Message
        {
            get { return message; }
        }
    }
}
