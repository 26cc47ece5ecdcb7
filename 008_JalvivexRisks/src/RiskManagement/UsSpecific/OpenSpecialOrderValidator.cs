/*
 * Sets up the shared special-order validation base for the A_Open and A_Open_Stop order types.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using NLog;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    public class OpenSpecialOrderValidator : AbstractSpecialOrderValidator
    {
        public OpenSpecialOrderValidator() : base(OrderType.A_Open, OrderType.A_Open_Stop)
        {
        }
    }
}
