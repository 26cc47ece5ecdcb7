/*
 * Declares a single IsAsync-marked callback, named for manual trade responses, that takes an
 * IResponseMessage from the TCP transport messages namespace.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientTerminal.Part.ManualTradeControl
{
    public interface IManualTradeControlViewModelUI
    {
        [IsAsync]
        void OnManualTradeResponse(IResponseMessage e);
    }
}
