/*
 * Background-side calls for the chat list, both flagged IsAsync: filling the conversation list and
 * handling a jabber message that arrives.
 */
using Jalvivex.Common.Utils;
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.ChatsListControl
{
    public interface IChatsListControlViewModelBg
    {
        [IsAsync]
        void FillConversations();

        [IsAsync]
        void OnJabberMessagesProviderJabberMessageArrived(object sender, ManagerMessageEventArgs e);
    }
}
