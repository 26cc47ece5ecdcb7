/*
 * Describes Momentum as a single-series indicator in a separate panel, fed by Close by default;
 * its one entry starts at 1, not 2, built from 1, 100000 and 10.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle
{
    public class MomIndicatorMetadata : SingleToSingleIndicatorMetadata
    {
        public MomIndicatorMetadata()
            : base("Momentum", "Measurement of the speed or velocity of price changes", new[] { "Other" }, new ParameterMetadataList { { 1, 100000, 10 } }, DestinationPanelType.SeparatePanel, IndicatorDefaultInputType.Close)
        {
        }
    }
}
