/*
 * Immutable value that pairs one OhlcvDataPoint with a PointChangeAction, implementing the
 * point-update interface that print uplinks hand to subscribers inside PrintPointArgs. Both parts
 * are set at construction and only read afterwards.
 */
using System;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.History.Ohlcv
{
    public struct OhlcvPointChangeData : IPointUpdateData<DateTime, OhlcvDataPoint> 
    {
        private readonly OhlcvDataPoint dataPoint;
        private readonly PointChangeAction action;

        public OhlcvPointChangeData(OhlcvDataPoint dataPoint, PointChangeAction action)
        {
            this.dataPoint = dataPoint;
            this.action = action;
        }

        public OhlcvDataPoint DataPoint
        {
            get
            {
                return dataPoint;
            }
        }

        public PointChangeAction Action
        {
            get
            {
                return action;
            }
        }
    }
}
