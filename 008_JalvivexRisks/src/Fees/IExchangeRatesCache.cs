using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.Fees
{
    /// <summary>
    /// Rates per market; ECN lookup returns null when there is no match, so callers fall back to
    /// the default rate.
    /// </summary>
    public interface IExchangeRatesCache
    {
        void Start();
        void Stop();
        double? FindEcnRate(MajorMarkets market, string destination, string liquidityFlag);
        double GetDefaultEcnRate(MajorMarkets market);
        double GetNsccRate(MajorMarkets market);
        double GetNyseTafRate(MajorMarkets market);
        double GetNasdaqRate(MajorMarkets market);
        double GetClearingRate(MajorMarkets market);
        double GetSecRate(MajorMarkets market);
    }

    /// <summary>
    /// Computes a broker commission for one execution from an account commission setting.
    /// </summary>
    public interface IBrokerCommissionCalculator
    {
        /// <summary>
        /// Рассчитывает комиссию брокеру.
        /// </summary>
        /// <param name="commission">Комиссия для аккаунта/дроп-копи</param>
        double CalculateBrokerCommission(Execution execution, CommissionValue commission);

        /// <summary>
        /// Нужно ли обновить базовую комиссию из новых комиссий сгенерированных в micro-exec-management
        /// </summary>
        bool UseCommissionLotValue { get; }
    }
}
