/*
 * Sends a text message into the named conversation.
 */
namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public interface IMessageSendingService
    {
        void Send(string currentConversation, string messageText);
    }
}
