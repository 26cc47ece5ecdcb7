/*
 * Validator that never rejects. Validate ignores both the order and the context and returns null,
 * the same value the other validators here return on acceptance.
 */
using Jalvivex.Common;
using Jalvivex.Common.Transport.Tcp;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using JetBrains.Annotations;
using NLog;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    /// <summary>
    /// UsedImplicitly marks the class as created without a direct reference in code.
    /// </summary>
    [UsedImplicitly]
    public class FullLotValidator : IOrderValidator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ValidationResult Validate(Order order, IValidationContext context)
        {
            return null;
        }
    }
}
