/*
 * Rejects any order whose Destination is exactly NYSE, with a message naming other destinations;
 * market-on-close orders pass whatever their destination. The string comparison is ordinal and
 * case-sensitive, so other spellings pass.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    public class NyseValidator : IOrderValidator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (order.OrderType == OrderType.MarketOnClose)
                return null;

            if (order.Destination != "NYSE")
                return null;

            logger.Trace("Reject - {0} {1} {2}", order.ToString(), order.RejectMessage, order.RejectReason);
            return new ValidationResult(RejectReasons.NyseValidationError, Strings.T("NYSE is not permitted. Use NSDQDDOT\r\n(or NSDQ for NSDQ-listed stocks)"));
        }
    }
}
