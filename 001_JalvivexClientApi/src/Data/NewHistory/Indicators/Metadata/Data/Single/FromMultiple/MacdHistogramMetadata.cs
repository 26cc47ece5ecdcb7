/*
 * Names the internal "MACD Hist" series, with an empty description;
 * InternalToSingleIndicatorMetadata supplies every other setting.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromMultiple
{
    public class MacdHistogramMetadata : InternalToSingleIndicatorMetadata
    {
        public MacdHistogramMetadata()
            : base("MACD Hist", "")
        {
        }
    }
}
