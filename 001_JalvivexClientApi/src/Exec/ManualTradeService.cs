/*
 * Converts a ManualTradeRequestDomain into a transport request, adjusts price and quantity for the
 * symbol's market, and sends it to "ExecutionServer". The returned task comes from the response
 * service, keyed by the request id with a timeout of 5000. When validation fails, the method
 * returns an already completed Failed response and sends nothing.
 */
using System;
using System.Threading.Tasks;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Math = System.Math;

namespace Jalvivex.ClientApi.Exec
{
    public class ManualTradeService : IManualTradeService
    {
        private const int Timeout = 5000;

        private readonly IBus bus;
        private readonly IResponseService responseService;
        private readonly ILevel1Provider level1Provider;

        public ManualTradeService(IBus bus, IResponseService responseService, ILevel1Provider level1Provider)
        {
            this.bus = bus;
            this.responseService = responseService;
            this.level1Provider = level1Provider;
        }

        public Task<IResponseMessage> SendManualTradeRequest(ManualTradeRequestDomain manualTradeRequestDomain)
        {
            var manualTradeRequest = this.ToTransport(manualTradeRequestDomain);
            // The boolean result is ignored, and level1Quote is null when no quote is found.
            this.level1Provider.TryGetLevel1Quote(manualTradeRequest.Symbol, SymbolUtils.GetMarket(manualTradeRequest.Symbol), out Level1Quote level1Quote);

            // Lot-size markets need the quote. For example, price 10 with StepPrice 0.5 becomes 5,
            // and 2.5 lots with LotSize 100 become 250.
            if (manualTradeRequest.Market.IsLotSizeConvertable())
            {
                if (level1Quote == null)
                {
                    return Task.FromResult<IResponseMessage>(new StandardResponseMessage() { ResultDescription = Strings.T("Can't get Level1Quote from DataServer."), ResultType = RequestResultType.Failed });
                }
                
                manualTradeRequest.ExecutedPrice = manualTradeRequest.ExecutedPrice * level1Quote.StepPrice;
                // Math.Round uses banker's rounding, so an exact half goes to the even value.
                manualTradeRequest.ExecutedQty = (long)Math.Round(manualTradeRequestDomain.Qty * level1Quote.LotSize);
            }
            else
            {
                if (level1Quote == null && manualTradeRequest.Market == MajorMarkets.VIRTUAL)
                {
                    // Add fallback pip size and pip cost if we don't have level1Quote
                    manualTradeRequest.FallbackPriceIncrement = 1;
                    manualTradeRequest.FallbackStepPrice = 1;
                }

                // double.Epsilon is the smallest positive double, so any fractional part fails
                // this check. For example, 3.0 passes, while 3.2 differs from its rounded value by
                // 0.2 and is rejected.
                if (Math.Abs(Math.Round(manualTradeRequestDomain.Qty) - manualTradeRequestDomain.Qty) > double.Epsilon)
                {
                    return Task.FromResult<IResponseMessage>(new StandardResponseMessage()
                        {ResultDescription = Strings.T("Quantity must be integer."), ResultType = RequestResultType.Failed});
                }

                manualTradeRequest.ExecutedQty = (long)Math.Round(manualTradeRequestDomain.Qty);
            }

            // The response handle is obtained before SendTo, so it already exists when any reply
            // for this request id comes back.
            var responseHandle = this.responseService.GetResponseHandle(manualTradeRequest.RequestId, ManualTradeService.Timeout);
            this.bus.SendTo(manualTradeRequest, "ExecutionServer");
            return responseHandle;
        }

        private ManualTradeRequest ToTransport(ManualTradeRequestDomain domain)
        {
            return new ManualTradeRequest()
            {
                Symbol = domain.Symbol,
                Destination = domain.Destination,
                ExecutedPrice = domain.Price,
                SegmentId = domain.SegmentId,
                Side = domain.Side,
                TraderId = domain.TraderId
            };
        }
    }
}
