/*
 * Exception for a rejected order that keeps the reject reason together with the segment, market
 * and login it applies to. Its message is the reason's enum name.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Exec
{
    public class OrderFailedException : Exception
    {
        private readonly SegmentMarketAndLogin segmentMarketAndLogin;
        private readonly RejectReasons reason;

        public OrderFailedException(SegmentMarketAndLogin segmentMarketAndLogin, RejectReasons reason):base(reason.ToString())
        {
            this.reason = reason;
            this.segmentMarketAndLogin = segmentMarketAndLogin;
        }

        public SegmentMarketAndLogin SegmentMarketAndLogin => segmentMarketAndLogin;

        public RejectReasons Reason => reason;
    }
}
