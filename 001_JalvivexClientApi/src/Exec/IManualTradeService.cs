/*
 * Sends a manual trade request and returns a task with the response message.
 */
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientApi.Exec
{
    public interface IManualTradeService
    {
        Task<IResponseMessage> SendManualTradeRequest(ManualTradeRequestDomain manualTradeRequestDomain);
    }
}
