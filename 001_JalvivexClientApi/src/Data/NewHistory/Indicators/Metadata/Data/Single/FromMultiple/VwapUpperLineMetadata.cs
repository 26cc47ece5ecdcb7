/*
 * Metadata with display name Upper Band, an empty description and a public parameterless
 * constructor.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class VwapUpperLineMetadata : InternalToSingleIndicatorMetadata {


        public VwapUpperLineMetadata() : base("Upper Band", "") { }
    }
}
