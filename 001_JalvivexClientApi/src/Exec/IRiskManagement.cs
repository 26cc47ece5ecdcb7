/*
 * Validates an order and returns a ValidationResult.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks.RiskManagement;

namespace Jalvivex.ClientApi.Exec
{
    public interface IRiskManagement
    {
        ValidationResult Validate(Order order);
    }
}
