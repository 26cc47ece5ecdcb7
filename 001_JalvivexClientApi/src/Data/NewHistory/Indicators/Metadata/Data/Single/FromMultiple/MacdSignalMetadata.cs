/*
 * Metadata with display name MACD Signal and an empty description.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple {
    public class MacdSignalMetadata : InternalToSingleIndicatorMetadata {

        public MacdSignalMetadata() : base("MACD Signal", "") { }
    }
}
