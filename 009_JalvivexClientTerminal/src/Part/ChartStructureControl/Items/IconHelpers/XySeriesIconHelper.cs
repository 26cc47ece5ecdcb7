/*
 * Maps the display style of an XY series to the icon shown for it in the chart structure tree,
 * mirroring the bars helper. IconPropertyName gives the name of the DisplayStyle property,
 * resolved once for the type. GetIconType reads the style again on each call. Line, Mountain and
 * the two Digital styles map to the same icons as their bars counterparts, while Columns, Impulse
 * and Scatter have icons of their own.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartStructureControl.Items;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items.IconHelpers
{
    /// <summary>
    /// Icon helper for XY series
    /// </summary>
    public class XySeriesIconHelper : SeriesIconHelper
    {
        private readonly IXySeriesSettings baseValue;
        private static readonly string displayStylePropertyName;

        static XySeriesIconHelper()
        {
            displayStylePropertyName = Property.NameOf(() => default(IXySeriesSettings).DisplayStyle);
        }

        /// <summary>
        /// Makes a new instance of XySeriesIconHelper using given series settings
        /// </summary>
        /// <param name="baseValue"> Valid series settings of type IXySeriesSettings </param>
        public XySeriesIconHelper(Part.ChartControlSciChart.Settings.ISeriesSettings baseValue) : base()
        {
            // The cast throws InvalidCastException for settings that are not IXySeriesSettings;
            // CreateHelper only routes settings here after an is check on that interface.
            this.baseValue = (IXySeriesSettings)baseValue;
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
            switch (baseValue.DisplayStyle)
            {
                case XyDisplayStyle.Columns:
                    // Columns has no icon under its own name and uses the Hist icon.
                    return ItemIconType.Hist;
                case XyDisplayStyle.Impulse:
                    return ItemIconType.Impulse;
                case XyDisplayStyle.Line:
                    // This is the same icon that Linear bars series return.
                    return ItemIconType.Line;
                case XyDisplayStyle.Mountain:
                    return ItemIconType.Mountain;
                case XyDisplayStyle.Scatter:
                    return ItemIconType.Scatter;
                case XyDisplayStyle.DigitalLine:
                    return ItemIconType.DigitalLine;
                case XyDisplayStyle.DigitalMountain:
                    return ItemIconType.DigitalMountain;
            }

            // Any other DisplayStyle value falls through to Unknown rather than throwing.
            return ItemIconType.Unknown;
        }
    }
}
