/*
 * Metadata with display name Lower Band, an empty description and a public parameterless
 * constructor.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class VwapLowerLineMetadata : InternalToSingleIndicatorMetadata {


        public VwapLowerLineMetadata() : base("Lower Band", "") { }
    }
}
