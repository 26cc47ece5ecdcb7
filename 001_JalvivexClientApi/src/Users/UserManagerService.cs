/*
 * Sends a trading-parameters update for one parameters object to the server manager and returns
 * the response service's handle for the request id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using NLog;

namespace Jalvivex.ClientApi.Users
{
    public class UserManagerService : IUserManagerService
    {
        private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IBus bus;
        private readonly IResponseService responseService;

        public UserManagerService(IBus bus, IResponseService responseService)
        {
            this.bus = bus;
            this.responseService = responseService;
        }

        public Task<IResponseMessage> RequestTradingParametersUpdate(ImmutableTradingParameters parameters)
        {
            var request = new UpdateTradingParamsRequest(new List<ImmutableTradingParameters> {parameters});

            // The handle is taken before the request is sent, so it already exists for this id
            // when any reply can arrive.
            var responseHandle = responseService.GetResponseHandle(request.RequestId);
            logger.Info("Sending update trading parameters request with id {0}. parameters' details: {1}", request.RequestId, parameters);
            bus.SendTo(request, "ServerManager");
            return responseHandle;
        }
    }
}
