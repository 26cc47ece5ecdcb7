/*
 * Describes CCI as an OHLC-input indicator under "Oscillators", drawn in a separate panel, with
 * one parameter entry built from 2, 100000 and 14.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromOhlc
{
    public class CciIndicatorMetadata : OhlcToSingleIndicatorMetadata
    {
        public CciIndicatorMetadata()
            : base("CCI", "Commodity Channel Index", new[] { "Oscillators" }, new ParameterMetadataList { { 2, 100000, 14 } }, DestinationPanelType.SeparatePanel)
        {
        }
    }
}
