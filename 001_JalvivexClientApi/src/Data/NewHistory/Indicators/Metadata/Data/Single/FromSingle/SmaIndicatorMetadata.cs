/*
 * Describes SMA as a single-series moving average on its source's panel, fed by Close by default;
 * its entry uses 14, where the other moving averages here use 30.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle
{
    public class SmaIndicatorMetadata : SingleToSingleIndicatorMetadata
    {
        public SmaIndicatorMetadata()
            : base("SMA", "Simple Moving Average", new[] { "Moving Averages" }, new ParameterMetadataList { { 2, 100000, 14 } }, DestinationPanelType.SameAsSource, IndicatorDefaultInputType.Close)
        {
        }
    }
}
