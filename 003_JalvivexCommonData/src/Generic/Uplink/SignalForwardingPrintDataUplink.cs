/*
 * Print uplink base that lets outside code raise GotSubscribers and LostSubscribers through public
 * Signal methods; the base class exposes raising them only as protected.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public abstract class SignalForwardingPrintDataUplink<TX, TDataPoint> : AbstractPrintDataUplink<TX, TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        public void SignalGotSubscribers()
        {
            OnGotSubscribers();
        }

        public void SignalLostSubscribers()
        {
            OnLostSubscribers();
        }
    }
}
