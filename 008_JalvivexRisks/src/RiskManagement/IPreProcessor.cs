/*
 * Contract that acts on an order and its validation context, returning nothing.
 */
namespace Jalvivex.Risks.RiskManagement
{
    using Jalvivex.Common.Transport.Tcp.Messages.Data;

    public interface IPreProcessor
    {
        void Process(Order order, IValidationContext context);
    }
}
