/*
 * Immutable pair of a reject reason and an optional localized message, returned by validators to
 * describe a rejection. The message is null when omitted.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.Risks.RiskManagement
{
    public class ValidationResult
    {
        private readonly RejectReasons reason;
        private readonly LocalizedString message;

        public ValidationResult(RejectReasons reason, LocalizedString message = null)
        {
            this.reason = reason;
            this.message = message;
        }

        public RejectReasons Reason => reason;

        public LocalizedString Message => message;
    }
}
