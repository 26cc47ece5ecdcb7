/*
 * Describes KAMA as a single-series moving average drawn on its source's panel, fed by Close by
 * default, with one parameter entry built from 2, 100000 and 30.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle
{
    public class KamaIndicatorMetadata : SingleToSingleIndicatorMetadata
    {
        public KamaIndicatorMetadata()
            : base("KAMA", "Kaufman Adaptive Moving Average", new[] { "Moving Averages" }, new ParameterMetadataList { { 2, 100000, 30 } }, DestinationPanelType.SameAsSource, IndicatorDefaultInputType.Close)
        {
        }
    }
}
