/*
 * Supplies the active orders and the position for whatever ticker the linked data service
 * currently points at. Both use the segment chosen by the current trading mode and go through the
 * execution query service.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
   public class QuotesPileTradingData : IQuotesPileTradingData
   {
      public QuotesPileTradingData(ILinkableExecutionQueryService executionQueryService,
                                   ILinkDataService dataService,
                                   ITradingModeIdentity tradingModeIdentity)
      {
         this.executionQueryService = executionQueryService;
         this.dataService = dataService;
         this.tradingModeIdentity = tradingModeIdentity;
      }

      public IEnumerable<IReadonlyOrder> GetActiveLimitOrders()
      {
         LinkInfo linkedTarget = dataService.LinkInfo;
         // When no ticker is linked, or the trading mode maps to no segment, an empty sequence is
         // returned without querying the execution service.
         if (string.IsNullOrEmpty(linkedTarget.Ticker))
            return Enumerable.Empty<Order>();

         var traderSegment = linkedTarget.GetSegmentId(tradingModeIdentity.TradingMode);
         if (traderSegment == System.Guid.Empty)
         {
            return Enumerable.Empty<Order>();
         }

         return executionQueryService.GetActiveOrders(traderSegment, linkedTarget.Ticker);
      }

      public IEnumerable<IReadonlyOrder> GetActiveLimitOrdersAtPrice(double price)
      {
         // Object.Equals on the two doubles matches only exact prices, so 10.5 and 10.500000001 do
         // not match; ToList takes a snapshot of the matching orders.
         return GetActiveLimitOrders().Where(order => Equals(order.Price, price)).ToList();
      }

      public IPositionInfo GetPosition()
      {
         LinkInfo linkedTarget = dataService.LinkInfo;
         IReadonlyPosition position = executionQueryService.FindPosition(
            linkedTarget.GetSegmentId(tradingModeIdentity.TradingMode),
            linkedTarget.Ticker);

         // When no position is found, the result is null rather than an empty PositionInfo, so
         // callers must check for null.
         return position != null ? new PositionInfo(position) : null;
      }
      
      private readonly ILinkableExecutionQueryService executionQueryService;
      private readonly ILinkDataService dataService;
      private readonly ITradingModeIdentity tradingModeIdentity;
   }
}
