/*
 * Describes Min as a single-series indicator under "Other" on its source's panel, fed by Close by
 * default, with one entry built from 2, 100000 and 30.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle
{
    public class MinIndicatorMetadata : SingleToSingleIndicatorMetadata
    {
        public MinIndicatorMetadata()
            : base("Min", "Lowest value over a specified period", new[] { "Other" }, new ParameterMetadataList { { 2, 100000, 30 } }, DestinationPanelType.SameAsSource, IndicatorDefaultInputType.Close)
        {
        }
    }
}
