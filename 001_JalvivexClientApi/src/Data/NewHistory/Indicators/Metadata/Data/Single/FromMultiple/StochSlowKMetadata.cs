/*
 * Metadata with display name Stoch Slow K and an empty description.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class StochSlowKMetadata : InternalToSingleIndicatorMetadata {

        public StochSlowKMetadata() : base("Stoch Slow K", "") { }
    }
}
