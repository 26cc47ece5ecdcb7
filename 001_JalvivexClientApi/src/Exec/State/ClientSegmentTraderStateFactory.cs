/*
 * Builds client trader states for a segment, market and login. Each state is wired with the
 * market's unrealized and commission calculators and a spot buying power calculator. The spot
 * calculators are created once per active market in the constructor and shared by every state of
 * that market.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Risks;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.Fees;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec.State
{
    public class ClientSegmentTraderStateFactory : 
        SegmentTraderStateFactoryBase<IClientTraderState>
    {
        private readonly Dictionary<Jalvivex.Config.Enums.MajorMarkets, IBuyingPowerCalculator> _spotCalculators = new Dictionary<Jalvivex.Config.Enums.MajorMarkets, IBuyingPowerCalculator>();

        public ClientSegmentTraderStateFactory(ILevel1Provider level1Provider) : base(level1Provider, true)
        {
            foreach (var market in MarketsUtils.ActiveMarkets)
            {
                _spotCalculators[market] = new ClientSideBuyingPowerCalculatorProxy(new SpotMarketCalculator(Level1Provider, market));
            }
        }

        public override IClientTraderState CreateInstance(SegmentMarketAndLogin segmentMarketAndLogin, ITradingParameters tradingParameters)
        {
            // An empty key is rejected before any calculator lookup.
            if (segmentMarketAndLogin.IsEmpty)
            {
                throw new InvalidOperationException("Non-existent segment");
            }

            var market = segmentMarketAndLogin.Market;
            var unrealizedCalculator = GetUnrealizedCalculatorForMarket(market);
            var commissionCalculator = FindCalculator(segmentMarketAndLogin.Market);

            // The dictionary indexer throws KeyNotFoundException for a market that was not in
            // MarketsUtils.ActiveMarkets at construction.
            return new ClientSegmentTraderState(segmentMarketAndLogin,
                unrealizedCalculator,
                _spotCalculators[market],
                commissionCalculator,
                Level1Provider,
                tradingParameters);
        }
    }
}
