/*
 * Read-only record of a trader's risk status in one market, with its segment trader state and
 * whether risk management is on.
 */
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec.RiskStatuses
{
    public interface IImmutableRiskStatusRecord
    {
        string TraderId { get; }
        MajorMarkets Market { get; }
        ISegmentTraderState Sts { get; }
        TraderRiskStatus RiskStatus { get; }
        bool IsRiskManagementOn { get; }
    }
}
