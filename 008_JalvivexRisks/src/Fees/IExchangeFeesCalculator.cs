using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    /// <summary>
    /// Updates execution fee.
    /// </summary>
    public interface IExchangeFeesCalculator
    {
        /// <summary>
        /// Updates execution fee.
        /// </summary>
        /// <param name="context">Calculation context.</param>
        void UpdateFees(Execution execution, CalculationContext context);

        /// <summary>
        /// Market of the current calculator.
        /// </summary>
        MajorMarkets Market { get; }
    }
}
