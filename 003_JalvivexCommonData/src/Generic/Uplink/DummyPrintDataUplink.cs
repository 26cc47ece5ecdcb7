/*
 * Print uplink that accepts a subscriber but never produces updates, because both of its
 * subscription hooks do nothing.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public class DummyPrintDataUplink<TX, TDataPoint> : AbstractPrintDataUplink<TX, TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        protected override void GotPointUpdateSubscriber() { }
        protected override void LostPointUpdateSubscriber() { }
    }
}
