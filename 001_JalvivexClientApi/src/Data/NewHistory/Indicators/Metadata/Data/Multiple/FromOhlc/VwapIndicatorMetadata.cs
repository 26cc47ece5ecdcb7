/*
 * Describes VWAP for the indicator catalog. Three transform providers yield the middle, upper and
 * lower lines, all drawn SameAsSource, under the other path. Its parameters are the deviation
 * counts up and down, each 0 to 100 with a default of 2, and a reset interval chosen from
 * VwapIntervals that defaults to Day.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Vwap;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Multiple.FromOhlc
{
    public class VwapIndicatorMetadata : OhlcvToInternalIndicatorMetadata
    {
        /// <summary>
        /// The range starts at 0, so a band can sit zero deviations from the middle line.
        /// </summary>
        public const string NumDevUpKey = "NumDevUp";
        public const string NumDevUpText = "Deviations up";

        public const string NumDevDownKey = "NumDevDown";
        public const string NumDevDownText = "Deviations down";

        public const string TimePeriodKey = "TimePeriod";
        public const string TimePeriodText = "Period";

        /// <summary>
        /// Two deviations each way around a VWAP that restarts every day by default; all three
        /// lines are drawn over the source chart.
        /// </summary>
        public VwapIndicatorMetadata()
            : base("VWAP", "Volume Weighted Average Price",
                new TransformProviderList { { typeof(VwapMiddleIndicatorDataProvider), DestinationPanelType.SameAsSource }, { typeof(VwapUpperLineDataProvider), DestinationPanelType.SameAsSource }, { typeof(VwapLowerLineDataProvider), DestinationPanelType.SameAsSource } },
                new[] { PathOther }, new ParameterMetadataList { { NumDevUpKey, NumDevUpText, 0, 100, 2 }, { NumDevDownKey, NumDevDownText, 0, 100, 2 }, { TimePeriodKey, TimePeriodText, typeof(VwapIntervals), VwapIntervals.Day } })
        {
        }
    }

    /// <summary>
    /// Choices for the VWAP TimePeriod parameter; each UniversalDisplayName gives the label shown,
    /// and WholeChart is first with value 0.
    /// </summary>
    public enum VwapIntervals
    {
        /// <summary>
        /// WholeChart is the one member not tied to a fixed span of time.
        /// </summary>
        [UniversalDisplayName("Whole Chart")]
        WholeChart,

        [UniversalDisplayName("5 minutes")]
        Min5,
        
        [UniversalDisplayName("15 minutes")]
        Min15,
        
        [UniversalDisplayName("30 minutes")]
        Min30,
        
        [UniversalDisplayName("Hour")]
        Hour,
        
        [UniversalDisplayName("Day")]
        Day,
        
        [UniversalDisplayName("Week")]
        Week,
        
        [UniversalDisplayName("Month")]
        Month,
        
        [UniversalDisplayName("Year")]
        Year
    }
}
