/*
 * Names the internal "Close" series, with an empty description; InternalToSingleIndicatorMetadata
 * supplies every other setting.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple
{
    public class ClosePriceMetadata : InternalToSingleIndicatorMetadata
    {
        public ClosePriceMetadata()
            : base("Close", "")
        {
        }
    }
}
