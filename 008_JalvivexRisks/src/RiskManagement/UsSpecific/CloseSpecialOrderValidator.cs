/*
 * Applies the opposite-side rule to MarketOnClose and CloseAtPrevClose orders.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    public class CloseSpecialOrderValidator : AbstractSpecialOrderValidator
    {
        public CloseSpecialOrderValidator()
            : base(OrderType.MarketOnClose, OrderType.CloseAtPrevClose)
        {
        }
    }
}
