/*
 * Turns a plain Sell into SellShort for easy-to-borrow symbols, unless the trader has an own
 * account or the borrow state is unknown. A market-on-close sell stays Sell only when a level 1
 * quote is present with the uptick rule enabled.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    public class SellToShortPreprocessor : IPreProcessor
    {
        public void Process(Order order, IValidationContext context)
        {
            if (context.HasOwnAccount)
                return;
            if (context.BorrowState == null)
                return;
            if (context.BorrowState == BorrowState.ETB && order.Side == Side.Sell)
            {
                if (order.OrderType != OrderType.MarketOnClose || context.CurrentLevel1 == null || !context.CurrentLevel1.IsUpTickRuleEnabled)
                {
                    order.Side = Side.SellShort;
                }
            }
        }
    }
}
