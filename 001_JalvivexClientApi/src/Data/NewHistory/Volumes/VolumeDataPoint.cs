/*
 * Immutable volume bar keyed by a DateTime that also records whether its price bar went up or
 * down, so volume can be drawn with price direction. It can be built from raw values, from any
 * volume point, or from an OhlcvDataPoint, whose prices are dropped. In each case the caller
 * supplies the bar type.
 */
using System;

using Jalvivex.ClientApi.Data.NewHistory.Ohlcv;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.History.Ohlcv;

namespace Jalvivex.ClientApi.Data.NewHistory.Volumes
{
    public struct VolumeDataPoint : IVolumeDataPoint<DateTime, double>, IXyDataPoint<DateTime, double>
    {
        private readonly DateTime x;
        private readonly double volume;
        private readonly BarType barType;

        public VolumeDataPoint(DateTime x, double volume, BarType barType)
        {
            this.x = x;
            this.volume = volume;
            this.barType = barType;
        }

        public VolumeDataPoint(IVolumeDataPoint<DateTime, double> volumeDataPoint, BarType barType) : 
                                                this(volumeDataPoint.X, volumeDataPoint.Volume, barType)
        {
            
        }

        public VolumeDataPoint(OhlcvDataPoint volumeDataPoint, BarType barType) : 
                                                this(volumeDataPoint.X, volumeDataPoint.Volume, barType)
        {
            
        }
        
        #region IVolumeDataPoint<DateTime,double> implementation
        public DateTime X
        {
            get { return x; }
        }

        public double Volume
        {
            get { return volume; }
        }

        #endregion


        /// <summary>
        /// Y mirrors Volume, so generic XY consumers plot the volume.
        /// </summary>
        public double Y
        {
            get { return volume; }
        }

        public BarType BarType
        {
            get { return barType; }
        }
    }
}
