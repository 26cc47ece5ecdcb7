/*
 * Contract that checks one order against a validation context and returns a result.
 */
namespace Jalvivex.Risks.RiskManagement
{
    using Jalvivex.Common.Transport.Tcp.Messages.Data;

    public interface IOrderValidator 
    {
        ValidationResult Validate(Order order, IValidationContext context);
    }
}
