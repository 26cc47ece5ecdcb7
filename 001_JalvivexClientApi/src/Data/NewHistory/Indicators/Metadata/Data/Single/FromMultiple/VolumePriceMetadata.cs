/*
 * Metadata with display name Volumes and an empty description.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class VolumePriceMetadata : InternalToSingleIndicatorMetadata {

        public VolumePriceMetadata() : base("Volumes", "") { }
    }
}
