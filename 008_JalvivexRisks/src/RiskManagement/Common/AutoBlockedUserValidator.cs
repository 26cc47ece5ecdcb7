/*
 * Rejects every order with UserIsAutoBlocked while the context marks the user as auto-blocked.
 * Otherwise it returns null, which means nothing to reject here.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.Risks.RiskManagement.Common
{
    public class AutoBlockedUserValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (context.IsAutoBlocked)
            {
                return new ValidationResult(RejectReasons.UserIsAutoBlocked,
                    Strings.T("User is auto blocked"));
            }
            return null;
        }
    }
}
