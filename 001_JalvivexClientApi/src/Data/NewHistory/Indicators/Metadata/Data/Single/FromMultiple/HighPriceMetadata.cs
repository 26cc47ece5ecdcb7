/*
 * Names the internal "High" series, with an empty description; InternalToSingleIndicatorMetadata
 * supplies every other setting.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple
{
    public class HighPriceMetadata : InternalToSingleIndicatorMetadata
    {
        public HighPriceMetadata()
            : base("High", "")
        {
        }
    }
}
