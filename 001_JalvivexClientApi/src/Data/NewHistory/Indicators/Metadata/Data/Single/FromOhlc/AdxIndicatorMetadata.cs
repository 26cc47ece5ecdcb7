/*
 * Describes ADX as an OHLC-input indicator under "Other", drawn in a separate panel, with one
 * parameter entry built from 2, 100000 and 14.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromOhlc
{
    public class AdxIndicatorMetadata : OhlcToSingleIndicatorMetadata
    {
        public AdxIndicatorMetadata()
            : base("ADX", "Average Directional Movement Index", new[] { "Other" }, new ParameterMetadataList { { 2, 100000, 14 } }, DestinationPanelType.SeparatePanel)
        {
        }
    }
}
