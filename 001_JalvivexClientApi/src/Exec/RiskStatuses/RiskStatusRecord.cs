/*
 * Keeps one trader's risk settings for one market, taking the risk status from an attached segment
 * trader state when present and from a local value otherwise.
 */
using System;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Common.Domain;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec.RiskStatuses
{
    internal sealed class RiskStatusRecord : IImmutableRiskStatusRecord
    {
        private TraderRiskStatus _riskStatus;

        public ISegmentTraderState? Sts { get; set; }

        public string TraderId { get; }

        public MajorMarkets Market { get; }

        public bool IsRiskManagementOn { get; set; }

        public TraderRiskStatus RiskStatus
        {
            // While Sts is set, values written through the setter stay hidden until Sts becomes
            // null.
            get => Sts?.RiskStatus ?? _riskStatus;
            set => _riskStatus = value;
        }

        public RiskStatusRecord(MarketAndLogin marketAndLogin)
            : this(marketAndLogin, null) { }

        public RiskStatusRecord(MarketAndLogin marketAndLogin, ISegmentTraderState? sts)
        {
            // Empty keys are rejected before any property is set.
            if (marketAndLogin.IsEmpty)
            {
                throw new ArgumentException(nameof(marketAndLogin));
            }

            Sts = sts;

            TraderId = marketAndLogin.Login;
            Market = marketAndLogin.Market;
            // Risk management starts on for every new record.
            IsRiskManagementOn = true;
        }
    }
}
