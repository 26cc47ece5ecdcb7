/*
 * Tracks the set of chat conversation names and raises NewConversationAdded once for each new
 * name. Names that arrive before SetIdentity are buffered and replayed when the identity is set.
 * The current user's own node is never added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class JabberConversationsProvider : IChatConversationsProvider
    {
        private readonly HashSet<string> conversationsHashSet = new HashSet<string>();
        private readonly HashSet<string> bufferSet = new HashSet<string>();
        private string currentUserJidNode;

        public void SetIdentity(string currentUserJidNode)
        {
            this.currentUserJidNode = currentUserJidNode;
            // The buffer is not cleared, so a second SetIdentity replays it again; the set absorbs
            // the duplicates, so no second event fires.
            foreach (var conversation in bufferSet) 
            {
                TryAddConversationAndNotify(conversation);
            }
        }

        public void TryAddConversationAndNotify(string conversation)
        {
            if (currentUserJidNode == null)
            {
                bufferSet.Add(conversation);
                return;
            }
                
            if (conversation == currentUserJidNode)
            {
                return;
            }

            // HashSet.Add returns false for a name it already holds, so the event fires only on
            // the first add.
            if (conversationsHashSet.Add(conversation))
            {
                EventUtil.Raise(NewConversationAdded, this, new NewConversationAddedEventArgs(conversation));
            }
        }

        public IEnumerable<string> GetAvailableConversations()
        {
            return conversationsHashSet.ToList();
        }

        public event EventHandler<NewConversationAddedEventArgs> NewConversationAdded;
    }
}
