/*
 * Fixes both the penny-stock fee settings source and the penny-stock fee calculator to
 * MajorMarkets.USUSDT, so neither takes a market argument.
 */
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;

namespace Jalvivex.RiskManagementLib.Fees
{
    public class UsUsdtPennyStockFeeSettingsProvider : PennyStockFeeSettingsProvider
    {
        public UsUsdtPennyStockFeeSettingsProvider(string statementsUrl)
            : base(MajorMarkets.USUSDT, statementsUrl)
        { }
    }

    public class UsUsdtPennyStockFeeCalculator : PennyStockFeeCalculator
    {
        /// <summary>
        /// Requiring the matching settings provider type keeps the calculator and its settings on
        /// the same market.
        /// </summary>
        public UsUsdtPennyStockFeeCalculator(UsUsdtPennyStockFeeSettingsProvider provider) : base(MajorMarkets.USUSDT, provider)
        {
        }
    }
}
