/*
 * Rejects an order whenever the validation context reports low average daily volume. It reads none
 * of the order's fields for the decision, and otherwise returns null. The rejection carries
 * InstrumentHaveLowAverageDayVolume and a localized message naming the order's symbol.
 */
using Jalvivex.Common;
using Jalvivex.Common.Transport.Tcp;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using JetBrains.Annotations;
using NLog;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    [UsedImplicitly]
    public class LowAverageDayVolumeValidator : IOrderValidator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public ValidationResult Validate(Order order, IValidationContext context)
        {
            // The flag comes from the context, not the order. Every order validated with a flagged
            // context is therefore rejected, whatever its side, type or size.
            if (context.LowAverageDayVolume)
            {
                logger.Trace("Reject - {0} {1} {2}",
                    order.ToString(),
                    order.RejectMessage,
                    order.RejectReason);
                return new ValidationResult(
                    Jalvivex.Common.Transport.Tcp.Messages.Data.RejectReasons.InstrumentHaveLowAverageDayVolume,
                    Strings.T("Low ADV on instrument {0}", new object[]
                    {
                        order.Symbol
                    }));
            }

            return null;
        }
    }
}
