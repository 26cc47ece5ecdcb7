/*
 * Wraps another buying power calculator and forwards used and per-order buying power to it
 * unchanged. Position cost is read from the position's own stored UsedBuyingPower instead.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks.BuyingPower
{
    public class ClientSideBuyingPowerCalculatorProxy : IBuyingPowerCalculator
    {
        private readonly IBuyingPowerCalculator _calculator;

        public ClientSideBuyingPowerCalculatorProxy(IBuyingPowerCalculator calculator)
        {
            _calculator = calculator;
        }

        public double GetUsedBuyingPower(IBuyingPowerParts traderState)
        {
            return _calculator.GetUsedBuyingPower(traderState);
        }
        public double GetOrderBuyingPower(IReadonlyOrder order)
        {
            return _calculator.GetOrderBuyingPower(order);
        }

        /// <summary>
        /// The wrapped calculator's GetPositionCost is never called.
        /// </summary>
        public double GetPositionCost(Position position)
        {
            return position.UsedBuyingPower;
        }
    }
}
