using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.MessagesControl
{
    /// <summary>
    /// UI-side chat calls; AddMessageRecord has no IsAsync mark, so it runs synchronously.
    /// </summary>
    public interface IMessagesControlViewModelUI
    {
        void AddMessageRecord(MessageRecord record);
    }
}
