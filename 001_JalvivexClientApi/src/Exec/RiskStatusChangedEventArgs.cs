/*
 * Immutable event data describing a trader's new risk status for one segment, market and user
 * name.
 */
using System;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;

namespace Jalvivex.ClientApi.Exec
{
    public class RiskStatusChangedEventArgs : EventArgs
    {
        private readonly TraderRiskStatus status;
        public TraderRiskStatus Status
        {
            get { return this.status; }
        }

        private readonly Guid segmentId;
        public Guid SegmentId
        {
            get { return this.segmentId; }
        }

        private readonly MajorMarkets market;
        public MajorMarkets Market
        {
            get { return this.market; }
        }

        private readonly string userName;
        public string UserName
        {
            get { return this.userName; }
        }

        /// <summary>
        /// The constructor takes status, market, segment id and user name in that order, which
        /// differs from the order in which the properties are declared.
        /// </summary>
        public RiskStatusChangedEventArgs(TraderRiskStatus status, MajorMarkets market, Guid segmentId, string userName)
        {
            this.status = status;
            this.market = market;
            this.segmentId = segmentId;
            this.userName = userName;
        }
    }
}
