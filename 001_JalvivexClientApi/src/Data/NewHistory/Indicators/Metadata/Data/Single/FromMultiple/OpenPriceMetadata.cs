/*
 * Metadata with display name Open and an empty description.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class OpenPriceMetadata : InternalToSingleIndicatorMetadata {

        public OpenPriceMetadata() : base("Open", "") { }
    }
}
