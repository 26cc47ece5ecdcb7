/*
 * Adds a per-share fee for executions priced at or below a configured threshold. Settings are read
 * from the provider on every call, so the most recently provided values apply.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    public class PennyStockFeeCalculator : AbstractExchangeFeesCalculator
    {
        private const string PennyStockFee = "PennyStockFee";
        private readonly IPennyStockFeeSettingsProvider _pennyStockFeeSettingsProvider;
        public PennyStockFeeCalculator(MajorMarkets market, IPennyStockFeeSettingsProvider pennyStockFeeSettingsProvider) : base(market)
        {
            _pennyStockFeeSettingsProvider = pennyStockFeeSettingsProvider;
        }

        public override void UpdateFees(Execution execution, CalculationContext context)
        {
            var settings = _pennyStockFeeSettingsProvider.Get();
            // Without settings the fee is skipped, and any existing entry is left untouched.
            if (settings == null)
            {
                return;
            }

            // The threshold is inclusive: a price equal to ExecPriceLte is charged.
            if (execution.ExecutedPrice <= settings.ExecPriceLte)
            {
                // The product is taken in decimal and converted back to double. Example: 0.001 per
                // share times 5000 shares gives 5.0.
                var dollarsToPay = (decimal)settings.RatePerShare * (decimal)execution.ExecutedQty;
                execution.DraftExchFees.SetEcnFee(PennyStockFee, (double)dollarsToPay);
            }
        }
    }
}
