/*
 * Names the internal "Low" series, with an empty description; InternalToSingleIndicatorMetadata
 * supplies every other setting.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple
{
    public class LowPriceMetadata : InternalToSingleIndicatorMetadata
    {
        public LowPriceMetadata()
            : base("Low", "")
        {
        }
    }
}
