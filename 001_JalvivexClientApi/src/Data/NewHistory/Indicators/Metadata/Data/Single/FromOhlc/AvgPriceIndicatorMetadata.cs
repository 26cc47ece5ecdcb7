/*
 * Describes Average Price as an OHLC-input indicator under "Other" with an empty parameter list,
 * drawn on the same panel as its source.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromOhlc
{
    public class AvgPriceIndicatorMetadata : OhlcToSingleIndicatorMetadata
    {
        public AvgPriceIndicatorMetadata()
            : base("Average Price", "Average Price", new[] { "Other" }, new ParameterMetadataList { }, DestinationPanelType.SameAsSource)
        {
        }
    }
}
