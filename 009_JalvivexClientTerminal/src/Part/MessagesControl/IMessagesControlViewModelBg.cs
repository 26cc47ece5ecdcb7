/*
 * Declares one IsAsync-marked handler with the standard sender/EventArgs shape, which takes
 * ManagerMessageEventArgs from the Jabber client namespace.
 */
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.MessagesControl
{
    public interface IMessagesControlViewModelBg
    {
        [IsAsync]
        void OnJabberMessagesProviderJabberMessageArrived(object sender, ManagerMessageEventArgs e);
    }
}
