/*
 * Metadata with display name VWAP and an empty description, named by
 * VwapMiddleIndicatorDataProvider's attribute.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class VwapMiddleLineMetadata : InternalToSingleIndicatorMetadata {

        public VwapMiddleLineMetadata() : base("VWAP", "") { }
    }
}
