/*
 * Describes Variance as a single-series indicator in a separate panel, fed by Close by default,
 * with one entry built from 1, 100000 and 5.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle
{
    public class VarIndicatorMetadata : SingleToSingleIndicatorMetadata
    {
        public VarIndicatorMetadata()
            : base("Variance", "Measure of the dispersion of a set of data points around their mean value", new[] { "Other" }, new ParameterMetadataList { { 1, 100000, 5 } }, DestinationPanelType.SeparatePanel, IndicatorDefaultInputType.Close)
        {
        }
    }
}
