/*
 * Maps the display style of a bars series to the icon shown for it in the chart structure tree.
 * IconPropertyName reports the name of the DisplayStyle property, which is resolved once for the
 * type in the static constructor. GetIconType reads the current style on each call, so its result
 * follows later changes made to the same settings object.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items.IconHelpers
{
    /// <summary>
    /// Icon helper for bars series
    /// </summary>
    public class BarsSeriesIconHelper : SeriesIconHelper
    {
        private readonly IBarsSeriesSettings baseValue;
        private static readonly string displayStylePropertyName;

        static BarsSeriesIconHelper()
        {
            // The name is resolved once for the type and is shared by every instance.
            displayStylePropertyName = Property.NameOf(() => default(IBarsSeriesSettings).DisplayStyle);
        }

        /// <summary>
        /// Makes a new instance of BarsSeriesIconHelper using given series settings
        /// </summary>
        /// <param name="baseValue"> Valid series settings of type IBarsSeriesSettings </param>
        public BarsSeriesIconHelper(Part.ChartControlSciChart.Settings.ISeriesSettings baseValue) : base ()
        {
            // The cast throws InvalidCastException for settings that are not IBarsSeriesSettings;
            // SeriesIconHelper.CreateHelper only calls this constructor after an is check on that
            // interface.
            this.baseValue = (IBarsSeriesSettings) baseValue;
        }

        /// <inheritdoc/>
        public override string IconPropertyName
        {
            get
            {
                return displayStylePropertyName;
            }
        }

        /// <inheritdoc/>
        public override ItemIconType GetIconType()
        {
            switch(baseValue.DisplayStyle)
            {
                case BarsDisplayStyle.Bar:
                    return ItemIconType.Bars;
                case BarsDisplayStyle.Candle:
                    return ItemIconType.Candles;
                // Linear bars share the Line icon used by XY line series.
                case BarsDisplayStyle.Linear:
                    return ItemIconType.Line;
                case BarsDisplayStyle.Mountain:
                    return ItemIconType.Mountain;
                case BarsDisplayStyle.DigitalLine:
                    return ItemIconType.DigitalLine;
                case BarsDisplayStyle.DigitalMountain:
                    return ItemIconType.DigitalMountain;
            }

            // Any DisplayStyle value without a case above falls through to Unknown instead of
            // throwing.
            return ItemIconType.Unknown;
        }
    }
}
