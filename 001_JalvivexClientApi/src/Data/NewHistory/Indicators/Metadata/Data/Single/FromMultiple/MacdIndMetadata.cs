/*
 * Metadata with display name MACD and an empty description, creatable through its public
 * parameterless constructor.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class MacdIndMetadata : InternalToSingleIndicatorMetadata {

        public MacdIndMetadata() : base("MACD", "") { }
    }
}
