/*
 * Settable storage form of a message record, mapped to and from MessageRecord by the extension
 * methods.
 */
using System;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class MessageRecordEntity
    {
        public string Sender { get; set; }

        public string Recepient { get; set; }

        public DateTime Time { get; set; }

        public string Body { get; set; }

        public bool IsRead { get; set; }
    }
}
