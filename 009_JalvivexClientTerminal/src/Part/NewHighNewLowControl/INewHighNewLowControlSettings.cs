/*
 * Holds the user-set values of the new high / new low control: a font plus From/To decimal pairs
 * for average volume, price, today volatility and today volume.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    public interface INewHighNewLowControlSettings
    {
        StorableFont Font { get; set; }
        decimal AverageVolumeFrom { get; set; }
        decimal AverageVolumeTo { get; set; }
        decimal PriceFrom { get; set; }
        decimal PriceTo { get; set; }
        decimal TodayVolatilityFrom { get; set; }
        decimal TodayVolatilityTo { get; set; }
        decimal TodayVolumeFrom { get; set; }
        decimal TodayVolumeTo { get; set; }
    }
}
