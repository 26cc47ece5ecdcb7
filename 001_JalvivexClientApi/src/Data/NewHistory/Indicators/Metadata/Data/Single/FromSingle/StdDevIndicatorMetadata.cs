/*
 * Describes Deviation as a single-series indicator in a separate panel, fed by Close by default,
 * with a period entry built from 2, 100000 and 5 and a keyed Multiplier entry built from -3e+37,
 * 3e+37 and 1.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle
{
    public class StdDevIndicatorMetadata : SingleToSingleIndicatorMetadata
    {
        public const string MultiplierKey = "Multiplier";
        public const string MultiplierText = "Multiplier";

        public StdDevIndicatorMetadata()
            : base("Deviation", "Standard Deviation", new[] { "Other" },  new ParameterMetadataList { { 2, 100000, 5 }, { MultiplierKey, MultiplierText, -3e+37, 3e+37, 1 } }, DestinationPanelType.SeparatePanel, IndicatorDefaultInputType.Close)
        {
        }
    }
}
