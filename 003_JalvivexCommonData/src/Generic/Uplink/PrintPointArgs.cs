/*
 * Event arguments for a print point update. To the base point-update data they add which part of
 * the print the update affects: price, volume, both or nothing.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public class PrintPointArgs<TX, TDataPoint> : DataPointArgs<TX, TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
    {
        private readonly PrintDataPart dataPart;

        public PrintPointArgs(IPointUpdateData<TX, TDataPoint> pointUpdate, PrintDataPart dataPart)
            : base(pointUpdate)
        {
            this.dataPart = dataPart;
        }

        public PrintDataPart DataPart
        {
            get
            {
                return dataPart;
            }
        }
    }
}
