/*
 * Describes RSI as a single-series oscillator in a separate panel, fed by Close by default, with
 * one parameter entry built from 2, 100000 and 14.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle
{
    public class RsiIndicatorMetadata : SingleToSingleIndicatorMetadata
    {
        public RsiIndicatorMetadata()
            : base("RSI", "Relative Strength Index", new[] { "Oscillators" }, new ParameterMetadataList { { 2, 100000, 14 } }, DestinationPanelType.SeparatePanel, IndicatorDefaultInputType.Close)
        {
        }
    }
}
