/*
 * Describes TR as an OHLC-input indicator under "Other" with an empty parameter list, drawn in a
 * separate panel.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromOhlc
{
    public class TrIndicatorMetadata : OhlcToSingleIndicatorMetadata
    {
        public TrIndicatorMetadata()
            : base("TR", "True Range", new[] { "Other" }, new ParameterMetadataList { }, DestinationPanelType.SeparatePanel)
        {
        }
    }
}
