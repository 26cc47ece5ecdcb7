/*
 * Sends immutable trading parameters as an update request and returns the response message through
 * an asynchronous task.
 */
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Users
{
    public interface IUserManagerService
    {
        Task<IResponseMessage> RequestTradingParametersUpdate(ImmutableTradingParameters parameters);
    }
}
