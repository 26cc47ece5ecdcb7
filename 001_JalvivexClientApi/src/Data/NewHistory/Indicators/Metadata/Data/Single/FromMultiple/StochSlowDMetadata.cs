/*
 * Metadata with display name Stoch Slow D and an empty description.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class StochSlowDMetadata : InternalToSingleIndicatorMetadata {
        public StochSlowDMetadata() : base("Stoch Slow D", "") { }
    }
}
