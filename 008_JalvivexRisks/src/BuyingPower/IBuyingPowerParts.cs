/*
 * Defines the trader state a buying power calculator reads (orders, positions and a position
 * lookup by symbol) and the calculator contract that prices it.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks.BuyingPower
{
    public interface IBuyingPowerParts
    {
        IEnumerable<IReadonlyOrder> Orders { get; }
        IEnumerable<IReadonlyPosition> Positions { get; }
        IReadonlyPosition FindPosition(string symbol);
    }

    public interface IBuyingPowerCalculator
    {
        double GetUsedBuyingPower(IBuyingPowerParts traderState);
        double GetOrderBuyingPower(IReadonlyOrder order);
        double GetPositionCost(Position position);
    }
}
