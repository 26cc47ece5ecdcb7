using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.MessagesControl
{
    /// <summary>
    /// UI-side chat calls; AddMessageRecord has no IsAsync mark, so it runs synchronously. ShowConversation refills
    /// the shown messages on the UI thread, whichever thread applied the settings.
    /// </summary>
    public interface IMessagesControlViewModelUI
    {
        void AddMessageRecord(MessageRecord record);

        [IsAsync]
        void ShowConversation();
    }
}
